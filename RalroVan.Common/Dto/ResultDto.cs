/*
 * Operation result: a success flag and a message, with a typed Data payload in ResultDto<T>.
 */
namespace RalroVan.Common.Dto;

public class ResultDto
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
}

public class ResultDto<T> : ResultDto
{
    public T Data { get; set; }
}
