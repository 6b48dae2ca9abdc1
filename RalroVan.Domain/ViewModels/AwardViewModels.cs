/*
 * Admin form models for awards: Award's editable fields, with the image sent as an uploaded file
 * bound from the ImageName field.
 */
using Microsoft.AspNetCore.Http;

namespace RalroVan.Domain.ViewModels.AwardViewModels;

public class CreateAwardViewModel
{
    public string Name { get; set; }
    public string Description { get; set; }
    public IFormFile ImageName { get; set; }
    public int DiscountType { get; set; }
    public int DiscountPriceType { get; set; }
    public long Value { get; set; }
    public int RequirementPoint { get; set; }
}

public class EditAwardViewModel : CreateAwardViewModel
{
    /// <summary>
    /// The stored image's file name.
    /// </summary>
    public string Image { get; set; }
}
