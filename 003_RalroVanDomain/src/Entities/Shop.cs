namespace RalroVan.Domain.Entities.Shop;

public class ProductCategory
{
    public int Id { get; set; }
    public string Name { get; set; }
}

public class Product
{
    public int Id { get; set; }
    public string Name { get; set; }
}
