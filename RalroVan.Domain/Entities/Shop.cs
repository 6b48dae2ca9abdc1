/*
 * Shop products, each in one ProductCategory through CategoryId and the Category navigation.
 */
namespace RalroVan.Domain.Entities.Shop;

public class ProductCategory
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Slug { get; set; }
}

public class Product
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int CategoryId { get; set; }
    public ProductCategory Category { get; set; }
}
