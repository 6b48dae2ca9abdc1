namespace RalroVan.Domain.Entities.Orders;

public class UserOrder
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public OrderType OrderType { get; set; }
    /// <summary>
    /// The id of the ad or car request this order pays for.
    /// </summary>
    public int RelatedId { get; set; }
    public long Price { get; set; }
    public bool IsFinally { get; set; }
    public DateTime CreatedDate { get; set; }
    public ICollection<OrderItem> OrderItems { get; set; }
}

public class OrderItem
{
    public int Id { get; set; }
    public int OrderId { get; set; }
    public int ProductId { get; set; }
    public int Count { get; set; }
}

public enum OrderType
{
    Product,
    Ad,
    UseForBuyCar,
    UseForSellCar
}
