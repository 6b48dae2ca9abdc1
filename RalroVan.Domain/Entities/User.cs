/*
 * An Identity user with an added Point count, stored with the Identity user columns.
 */
using Microsoft.AspNetCore.Identity;

namespace RalroVan.Domain.Entities.User;

public class UserApp : IdentityUser
{
    public int Point { get; set; }
}
