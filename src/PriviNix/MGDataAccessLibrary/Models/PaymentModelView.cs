/*
 * Statuses a payment can take, numbered from zero in declared order.
 */
namespace PriviNix.Models
{
    public enum PaymentStatuses
    {
        Received,
        Sent,
        Reveresed,
        Refunded
    }
}
