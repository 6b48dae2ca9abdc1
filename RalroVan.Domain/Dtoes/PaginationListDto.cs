/*
 * One page of results: its page number, a row count and the rows.
 */
namespace RalroVan.Domain.Dtoes;

public class PaginationListDto<T>
{
    public int CurrentPage { get; set; }
    public int RowsCount { get; set; }
    public List<T> Data { get; set; }
}
