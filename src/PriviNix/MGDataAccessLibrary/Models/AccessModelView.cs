/*
 * Pet categories for a unit, numbered from zero in declared order.
 */
namespace PriviNix.Models
{
    public enum AccessPetType
    {
        Nopetinunit,
        Smallpet,
        Largepet
    }
}
