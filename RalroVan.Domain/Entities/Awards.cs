/*
 * Award is a reward with a discount value, a point requirement and an image name; UserInAward and
 * AmountOfPrizes hold only their keys.
 */
namespace RalroVan.Domain.Entities.Awards;

public class Award
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ImageName { get; set; }
    public int DiscountType { get; set; }
    public int DiscountPriceType { get; set; }
    public long Value { get; set; }
    public int RequirementPoint { get; set; }
    /// <summary>
    /// False for a new award; each ChangeStatus post flips it.
    /// </summary>
    public bool IsActive { get; set; }
    public DateTime CreatedTime { get; set; }
}

public class UserInAward
{
    public int Id { get; set; }
}

public class AmountOfPrizes
{
    public int Id { get; set; }
}
