/*
 * Maps one app to its users and their lock flags. UserList starts as an empty HashSet.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Lizenzierung;

public class DtoLizenzUserMapping
{
    public string AppName { get; set; }

    public ICollection<DtoLockedUser> UserList { get; set; } = new HashSet<DtoLockedUser>();
}
