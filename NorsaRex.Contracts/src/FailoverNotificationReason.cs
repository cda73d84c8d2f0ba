/*
 * Two reasons numbered from 0, so an unset value reads as HostUpdating.
 */
namespace NorsaRex.Contracts
{
    public enum FailoverNotificationReason
    {
        HostUpdating = 0,

        ChangingMode = 1
    }
}
