/*
 * Checks the status evaluator on its own: each test builds a reply object in memory and reads the
 * level and message of ExpiryStatus or HealthStatus, with no window or service.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZalriZo;
using Level = TseStatusEvaluator.StatusLevel;

public class TseStatusEvaluatorTests
{
    /// <summary>
    /// Builds a minimal successful reply with PASS health, the replacement flag, the expiry date
    /// and the signature count.
    /// </summary>
    private static TSEInfo Reply(DateTime expiry, int remainingSignatures, bool replacementNeeded = false)
    {
        TSEInfo info = new TSEInfo();
        info.result = "success";
        info.output = new TSEInfo.Output();
        info.output.smartInformation = new TSEInfo.SmartInformation();
        info.output.smartInformation.tseHealth = "PASS";
        info.output.smartInformation.isReplacementNeeded = replacementNeeded;
        info.output.tseInformation = new TSEInfo.TseInformation();
        info.output.tseInformation.certificateExpirationDate = expiry;
        info.output.tseInformation.remainingSignatures = remainingSignatures;
        return info;
    }

    /// <summary>
    /// Each row holds days to expiry, signatures left, level and message. The signature limit lies
    /// between 99,999 and 100,000, and the day limit is above 60 and at most 90.
    /// </summary>
    public static IEnumerable<object[]> ExpiryCases()
    {
        yield return new object[] { -2, 5000000, Level.FATAL, TextResources.MSG_CERTIFICATE_EXPIRED() };
        yield return new object[] { 400, 0, Level.FATAL, TextResources.MSG_NO_SIGNATURES_LEFT() };
        yield return new object[] { 400, 99999, Level.ALERT, TextResources.MSG_FEW_SIGNATURES_LEFT() + 99999 };
        yield return new object[] { 60, 100000, Level.ALERT, TextResources.MSG_CERTIFICATE_EXPIRES_IN() + 60 + TextResources.MSG_DAYS() };
        yield return new object[] { 90, 100000, Level.OK, TextResources.MSG_CERTIFICATE_OK() };
    }

    [Theory]
    [MemberData(nameof(ExpiryCases))]
    public void Expiry_FollowsCertificateDateThenSignaturesLeft(int daysLeft, int signaturesLeft, object level, string message)
    {
        // Adding 12 hours keeps the expiry away from a day boundary, so the day count stays the
        // same while the test runs.
        TseStatusEvaluator evaluator = new TseStatusEvaluator(Reply(DateTime.Now.AddDays(daysLeft).AddHours(12), signaturesLeft));
        Assert.Equal(level, evaluator.ExpiryStatus.Level);
        Assert.Equal(message, evaluator.ExpiryStatus.Message);
    }

    [Fact]
    public void ReplacementNeeded_GivesAHealthAlert()
    {
        TseStatusEvaluator evaluator = new TseStatusEvaluator(Reply(DateTime.Now.AddDays(400), 5000000, true));
        Assert.Equal(Level.ALERT, evaluator.HealthStatus.Level);
        Assert.Equal(TextResources.MSG_HEALTH_WARNING(), evaluator.HealthStatus.Message);
    }

    [Fact]
    public void FailedReply_KeepsNoStatus()
    {
        // The reply is expired and has no signatures left, yet the failed result alone still
        // yields NONE and the no-status message.
        TSEInfo reply = Reply(DateTime.Now.AddDays(-2), 0);
        reply.result = "failure";
        TseStatusEvaluator evaluator = new TseStatusEvaluator(reply);
        Assert.Equal(Level.NONE, evaluator.ExpiryStatus.Level);
        Assert.Equal(TextResources.MSG_NO_STATUS(), evaluator.ExpiryStatus.Message);
    }
}
