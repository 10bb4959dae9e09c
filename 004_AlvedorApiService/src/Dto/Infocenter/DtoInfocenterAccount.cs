/*
 * Describes an account together with its user list. The constructor sets InfocenterUsers to an
 * empty array, so enumerating it does not meet null unless it is reassigned.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Infocenter;

public class DtoInfocenterAccount
{
    public DtoInfocenterAccount()
    {
        InfocenterUsers = Array.Empty<DtoInfocenterUser>();
    }

    public int Id { get; set; }
    public string Username { get; set; }
    public Uri DataServiceUrl { get; set; }
    public IEnumerable<DtoInfocenterUser> InfocenterUsers { get; set; }
}
