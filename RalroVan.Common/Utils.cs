using System.Net;
using System.Security.Claims;

namespace RalroVan.Common;

public static class Utils
{
    /// <summary>
    /// The signed-in user's id, as the sign-in puts it in the principal.
    /// </summary>
    public static string GetUserId(ClaimsPrincipal user)
    {
        return user.FindFirstValue(ClaimTypes.NameIdentifier);
    }

    /// <summary>
    /// Decodes HTML entities, writes Arabic yeh and kaf as their Persian forms and trims the
    /// whitespace a page's layout leaves around a text.
    /// </summary>
    public static string FixPersianTextFromWeb(string text)
    {
        return WebUtility.HtmlDecode(text).Replace('ي', 'ی').Replace('ك', 'ک').Trim();
    }

    /// <summary>
    /// One page (counted from 1) of the source; rowsCount is the count of the whole source.
    /// </summary>
    public static IEnumerable<T> ToPaged<T>(this IEnumerable<T> source, int page, int pageSize, out int rowsCount)
    {
        var list = source.ToList();
        rowsCount = list.Count;
        return list.Skip((page - 1) * pageSize).Take(pageSize);
    }
}
