/*
 * Turns one parsed TSE reply into two verdicts, a health status and an expiry status, each a level
 * with a message that the monitor page maps to colours and tray balloons. The public constructor
 * evaluates both only for a non-null reply whose result is "success". Otherwise both keep the
 * StatusMessage defaults: level NONE with the no-status text. ColorForHealth maps a health string
 * to a colour without needing an instance.
 */
using System;
using System.Drawing;
using ZalriZo;

internal sealed class TseStatusEvaluator
{
    private const int LOG_ERR = 1;
    private const int LOG_WARN = 2;
    private const int LOG_DEBUG = 3;

    private TSEInfo m_Info;
    private ActivityLog m_Util;
    /// <summary>
    /// Replaced during evaluation; readers get the defaults when the constructor skipped
    /// evaluation.
    /// </summary>
    public StatusMessage HealthStatus = new StatusMessage();
    public StatusMessage ExpiryStatus = new StatusMessage();

    public TseStatusEvaluator(TSEInfo info)
    {
        m_Util = ActivityLog.GetLog();
        m_Util.WriteLog(LOG_DEBUG, StringDecoder.Decode(1634697197));
        if (info != null && info.result == "success")
        {
            m_Info = info;
            EvaluateHealth();
            EvaluateExpiry();
            return;
        }
        m_Util.WriteLog(LOG_WARN, StringDecoder.Decode(1634697099));
    }

    private TseStatusEvaluator()
    {
        m_Util = ActivityLog.GetLog();
    }

    public static Color ColorForHealth(string health)
    {
        // The literal "success" also maps to green; any unmatched string, null included, gives
        // black.
        if (health == StringDecoder.Decode(1634697126) || health == "success")
        {
            return Color.Green;
        }
        if (health == StringDecoder.Decode(1634696266))
        {
            return Color.Orange;
        }
        if (health == StringDecoder.Decode(1634696312)
            || health == StringDecoder.Decode(1634696307)
            || health == StringDecoder.Decode(1634696302))
        {
            return Color.Red;
        }
        return Color.Black;
    }

    //health of the TSE
    private void EvaluateHealth()
    {
        // The checks are not exclusive and run in order, so the last match wins. For example, a
        // tseHealth that first sets OK is raised to ALERT when isReplacementNeeded is true. With
        // no match the level stays NONE with the default text.
        HealthStatus = new StatusMessage();
        if (m_Info.output.smartInformation.tseHealth == StringDecoder.Decode(1634697126))
        {
            HealthStatus.Level = StatusLevel.OK;
            HealthStatus.Message = TextResources.MSG_HEALTH_OK();
            m_Util.WriteLog(LOG_DEBUG, StringDecoder.Decode(1634696218) + HealthStatus.ToString());
        }
        if (m_Info.output.smartInformation.isReplacementNeeded)
        {
            HealthStatus.Level = StatusLevel.ALERT;
            HealthStatus.Message = TextResources.MSG_HEALTH_WARNING();
            m_Util.WriteLog(LOG_WARN, StringDecoder.Decode(1634696218) + HealthStatus.ToString());
        }
        if (m_Info.output.smartInformation.tseHealth == StringDecoder.Decode(1634696266))
        {
            HealthStatus.Level = StatusLevel.ALERT;
            HealthStatus.Message = TextResources.MSG_HEALTH_WARNING();
            m_Util.WriteLog(LOG_WARN, StringDecoder.Decode(1634696218) + HealthStatus.ToString());
        }
        if (m_Info.output.smartInformation.tseHealth == StringDecoder.Decode(1634696312))
        {
            HealthStatus.Level = StatusLevel.FATAL;
            HealthStatus.Message = TextResources.MSG_HEALTH_FATAL();
            m_Util.WriteLog(LOG_ERR, StringDecoder.Decode(1634696218) + HealthStatus.ToString());
        }
    }

    //certificate expiry and remaining signatures
    private void EvaluateExpiry()
    {
        // Checks run from most to least severe and the first match returns, so an expired
        // certificate reports expiry even when the signatures have also run out.
        ExpiryStatus = new StatusMessage();
        TimeSpan remaining = m_Info.output.tseInformation.certificateExpirationDate - DateTime.Now;
        // Compared as a whole span, since Days truncates toward zero: a certificate that expired 12
        // hours ago is FATAL too.
        if (remaining < TimeSpan.Zero)
        {
            ExpiryStatus.Level = StatusLevel.FATAL;
            ExpiryStatus.Message = TextResources.MSG_CERTIFICATE_EXPIRED();
            m_Util.WriteLog(LOG_ERR, StringDecoder.Decode(1634696207) + ExpiryStatus.ToString());
            return;
        }
        if (m_Info.output.tseInformation.remainingSignatures <= 0)
        {
            ExpiryStatus.Level = StatusLevel.FATAL;
            ExpiryStatus.Message = TextResources.MSG_NO_SIGNATURES_LEFT();
            m_Util.WriteLog(LOG_ERR, StringDecoder.Decode(1634696207) + ExpiryStatus.ToString());
            return;
        }
        // Example: 42000 remaining signatures gives ALERT with 42000 appended to the message. The
        // signature count is checked before the date.
        if (m_Info.output.tseInformation.remainingSignatures < 100000)
        {
            ExpiryStatus.Level = StatusLevel.ALERT;
            ExpiryStatus.Message = TextResources.MSG_FEW_SIGNATURES_LEFT();
            ExpiryStatus.Message = ExpiryStatus.Message + m_Info.output.tseInformation.remainingSignatures;
            m_Util.WriteLog(LOG_WARN, StringDecoder.Decode(1634696207) + ExpiryStatus.ToString());
            return;
        }
        // Days is the whole-day part: 89 days and 23 hours gives 89 and ALERT, while 90 days and 1
        // hour gives 90 and falls through to OK.
        if (remaining.Days < 90)
        {
            ExpiryStatus.Level = StatusLevel.ALERT;
            ExpiryStatus.Message = TextResources.MSG_CERTIFICATE_EXPIRES_IN();
            ExpiryStatus.Message = ExpiryStatus.Message + remaining.Days + TextResources.MSG_DAYS();
            m_Util.WriteLog(LOG_WARN, StringDecoder.Decode(1634696207) + ExpiryStatus.ToString());
            return;
        }
        ExpiryStatus.Level = StatusLevel.OK;
        ExpiryStatus.Message = TextResources.MSG_CERTIFICATE_OK();
        m_Util.WriteLog(LOG_DEBUG, StringDecoder.Decode(1634696207) + ExpiryStatus.ToString());
    }

    /// <summary>
    /// Values rise with severity; NONE is the default for a message that was never evaluated.
    /// </summary>
    public enum StatusLevel
    {
        NONE = 0,
        OK = 1,
        ALERT = 2,
        FATAL = 3
    }

    public sealed class StatusMessage
    {
        public StatusLevel Level;
        public string Message = TextResources.MSG_NO_STATUS();

        /// <summary>
        /// Log form, for example "ALERT: " followed by the message.
        /// </summary>
        public override string ToString()
        {
            return Level + ": " + Message;
        }
    }
}
