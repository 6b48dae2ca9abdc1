/*
 * A message kept against an ad by AdId, such as the reason the ad was sent back; Sent is the only
 * status.
 */
namespace RalroVan.Domain.Entities.Message;

public class AdStatusMessage
{
    public int Id { get; set; }
    public int AdId { get; set; }
    public string Message { get; set; }
    public MessageStatus Status { get; set; }
}

public enum MessageStatus
{
    Sent
}
