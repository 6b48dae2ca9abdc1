/*
 * Shared constants: two fixed result message texts and a page size of 10.
 */
namespace RalroVan.Common;

public static class Constant
{
    public const string SuccessResult = "عملیات با موفقیت انجام شد";
    public const string NotFoundResult = "اطلاعاتی یافت نشد";
    public const int PageSize = 10;
}
