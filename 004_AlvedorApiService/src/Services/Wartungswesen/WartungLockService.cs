/*
 * Manages an edit lock on maintenance installations of three kinds, stored as LockUser and
 * LockDate on the matching entity row found by AnlagenNr. LockAnlageAsync and UnLockAnlageAsync
 * first check edit rights on Wartungswesen. Each then opens a serializable transaction, loads the
 * row, compares the lock owner with the current user's Anmeldekuerzel, writes the lock fields,
 * saves and commits. EnsureLockingAsync and LockedByDifferentUserAsync only read LockUser, with no
 * rights check or transaction, so callers can guard an edit or query the lock state. Owner
 * comparison throughout ignores case under the current culture.
 */
using System;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace Alvedor.Api.Service.Services.Wartungswesen
{
  internal class WartungLockService : IWartungLockService
  {
    private readonly ILogger<WartungLockService> _logger;
    private readonly IAlvedorContext _ctx;
    /// <summary>
    /// Source of the current user's Anmeldekuerzel, which is written as lock owner and compared
    /// against LockUser.
    /// </summary>
    private readonly IBenutzerContext _benutzerContext;
    /// <summary>
    /// Supplies the rights check that only the two writing methods call.
    /// </summary>
    private readonly IRechtService _rechtService;

    public WartungLockService(ILogger<WartungLockService> logger, IAlvedorContext ctx,
      IBenutzerContext benutzerContext, IRechtService rechtService)
    {
      _logger = logger;
      _ctx = ctx;
      _benutzerContext = benutzerContext;
      _rechtService = rechtService;
    }

    /// <summary>
    /// Re-locking a row the current user already holds is allowed and refreshes LockDate. forceLock
    /// lets the caller take over a lock held by someone else.
    /// </summary>
    public async Task LockAnlageAsync(string anlagenNr, Anlagenart anlagenart, bool forceLock = false)
    {
      _logger.LogTrace("{Method} ({anlagenNr}), ({anlagenart})", nameof(LockAnlageAsync), anlagenNr, anlagenart);
      // Awaited before any database access, so a caller without edit rights reaches no query.
      await _rechtService.EnsureZugriffAsync(Recht.Wartungswesen, RechtLevel.Editieren);
      // There is no default branch: an Anlagenart outside the three cases returns without any
      // change or error.
      switch (anlagenart)
      {
        case Anlagenart.WartungAnlage:
          // Serializable isolation keeps the read of the lock fields and the write in one unit.
          // Two concurrent callers therefore cannot both see the row as free and both take it.
          using (var transaction = _ctx.OpenSerializableTransaction())
          {
            // If several rows share the AnlagenNr, only the first returned is locked.
            var anlage = await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == anlagenNr).FirstOrDefaultAsync();
            if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            // A row counts as locked if either LockUser is non-empty or LockDate is set. Example:
            // LockUser null and LockDate set gives string.Equals(null, "ABC") false, so this
            // throws unless forceLock. LockUser "abc" with current user "ABC" matches and passes.
            if ( (!string.IsNullOrEmpty(anlage.LockUser) || anlage.LockDate.HasValue) && !string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase) && !forceLock) throw new AlvedorInvalidOperationException($"Anlage ist bereits gesperrt ({anlage.LockUser}/{anlage.LockDate:g}).");
            // Local server time, not UTC; the lock message formats it with the short "g" pattern.
            anlage.LockDate = DateTime.Now;
            anlage.LockUser = _benutzerContext.Anmeldekuerzel;
            await _ctx.SaveChangesAsync();
            // Commit runs only after SaveChangesAsync succeeds; any exception thrown earlier in
            // the block skips it.
            transaction.Commit();
          }

          break;
        // Same sequence as above against WartungGruppenanlagen, with its own error text.
        case Anlagenart.WartungGruppenanlage:
          using (var transaction = _ctx.OpenSerializableTransaction())
          {
            var anlage = await _ctx.WartungGruppenanlagen.Where(a => a.AnlagenNr == anlagenNr).FirstOrDefaultAsync();
            if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            if ((!string.IsNullOrEmpty(anlage.LockUser) || anlage.LockDate.HasValue) && !string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase) && !forceLock) throw new AlvedorInvalidOperationException($"Gruppenanlage ist bereits gesperrt ({anlage.LockUser}/{anlage.LockDate:g}).");
            anlage.LockDate = DateTime.Now;
            anlage.LockUser = _benutzerContext.Anmeldekuerzel;
            await _ctx.SaveChangesAsync();
            transaction.Commit();
          }

          break;
        // Same sequence as above against WartungRahmenanlagen.
        case Anlagenart.WartungRahmenanlage:
          using (var transaction = _ctx.OpenSerializableTransaction())
          {
            var anlage = await _ctx.WartungRahmenanlagen.Where(a => a.AnlagenNr == anlagenNr).FirstOrDefaultAsync();
            if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            if ((!string.IsNullOrEmpty(anlage.LockUser) || anlage.LockDate.HasValue) && !string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase) && !forceLock) throw new AlvedorInvalidOperationException($"Rahmenanlage ist bereits gesperrt ({anlage.LockUser}/{anlage.LockDate:g}).");
            anlage.LockDate = DateTime.Now;
            anlage.LockUser = _benutzerContext.Anmeldekuerzel;
            await _ctx.SaveChangesAsync();
            transaction.Commit();
          }
          break;
      }
    }

    /// <summary>
    /// Only ownership is checked, not whether a lock exists. With LockUser null and forceUnlock
    /// false the comparison fails and this throws. forceUnlock clears any lock regardless of owner.
    /// As in locking, an unmatched Anlagenart returns silently.
    /// </summary>
    public async Task UnLockAnlageAsync(string anlagenNr, Anlagenart anlagenart, bool forceUnlock = false)
    {
      _logger.LogTrace("{Method} ({anlagenNr}, ({anlagenart}, {forceUnlock})", nameof(UnLockAnlageAsync), anlagenNr, anlagenart, forceUnlock);
      // Same rights requirement as locking, checked before the transaction is opened.
      await _rechtService.EnsureZugriffAsync(Recht.Wartungswesen, RechtLevel.Editieren);
      switch (anlagenart)
      {
        case Anlagenart.WartungAnlage:
          using (var transaction = _ctx.OpenSerializableTransaction())
          {
            var anlage = await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == anlagenNr).FirstOrDefaultAsync();
            if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            // LockDate is not consulted. A row holding only a LockDate can be unlocked solely with
            // forceUnlock.
            if (!forceUnlock && !string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) throw new AlvedorInvalidOperationException("Kuerzel des sperrenden Benutzers weicht vom aktuellen Benutzer ab.");
            // Both fields are cleared together, which leaves the row free for LockAnlageAsync,
            // whose check looks at both.
            anlage.LockDate = null;
            anlage.LockUser = null;
            await _ctx.SaveChangesAsync();
            transaction.Commit();
          }

          break;
        case Anlagenart.WartungGruppenanlage:
          // Same unlock sequence for a Gruppenanlage.
          using (var transaction = _ctx.OpenSerializableTransaction())
          {
            var anlage = await _ctx.WartungGruppenanlagen.Where(a => a.AnlagenNr == anlagenNr).FirstOrDefaultAsync();
            if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            if (!forceUnlock && !string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) throw new AlvedorInvalidOperationException("Kuerzel des sperrenden Benutzers weicht vom aktuellen Benutzer ab.");
            anlage.LockDate = null;
            anlage.LockUser = null;
            await _ctx.SaveChangesAsync();
            transaction.Commit();
          }

          break;
        case Anlagenart.WartungRahmenanlage:
          // Same unlock sequence for a Rahmenanlage.
          using (var transaction = _ctx.OpenSerializableTransaction())
          {
            var anlage = await _ctx.WartungRahmenanlagen.Where(a => a.AnlagenNr == anlagenNr).FirstOrDefaultAsync();
            if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            if (!forceUnlock && !string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) throw new AlvedorInvalidOperationException("Kuerzel des sperrenden Benutzers weicht vom aktuellen Benutzer ab.");
            anlage.LockDate = null;
            anlage.LockUser = null;
            await _ctx.SaveChangesAsync();
            transaction.Commit();
          }
          break;
      }
    }

    /// <summary>
    /// Guard that throws unless the current user holds the lock, and returns normally otherwise.
    /// The query projects only AnlagenNr and LockUser, so LockDate plays no part here. An unmatched
    /// Anlagenart returns without error.
    /// </summary>
    public async Task EnsureLockingAsync(string anlagenNr, Anlagenart anlagenart)
    {
      _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(EnsureLockingAsync), anlagenNr, anlagenart);
      switch (anlagenart)
      {
        case Anlagenart.WartungAnlage:
          var anlage = await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == anlagenNr)
            .Select(a => new { a.AnlagenNr, a.LockUser }).FirstOrDefaultAsync();
          // A missing row raises a data error, distinct from the lock error below.
          if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
          // An empty owner and a foreign owner produce the same message, so callers cannot tell
          // them apart from the text.
          if (string.IsNullOrEmpty(anlage.LockUser)) throw new AlvedorInvalidOperationException("Anlage ist nicht durch den aktuellen Benutzer gesperrt.");
          else if (!string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) throw new AlvedorInvalidOperationException("Anlage ist nicht durch den aktuellen Benutzer gesperrt.");
          break;
        case Anlagenart.WartungGruppenanlage:
          var anlageGruppe = await _ctx.WartungGruppenanlagen.Where(a => a.AnlagenNr == anlagenNr)
            .Select(a => new { a.AnlagenNr, a.LockUser }).FirstOrDefaultAsync();
          if (anlageGruppe is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
          // Same check for Gruppenanlagen, with its own message.
          if (string.IsNullOrEmpty(anlageGruppe.LockUser)) throw new AlvedorInvalidOperationException("Gruppen-Anlage ist nicht durch den aktuellen Benutzer gesperrt.");
          else if (!string.Equals(anlageGruppe.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) throw new AlvedorInvalidOperationException("Gruppen-Anlage ist nicht durch den aktuellen Benutzer gesperrt.");
          break;
        case Anlagenart.WartungRahmenanlage:
          var anlageRahmen = await _ctx.WartungRahmenanlagen.Where(a => a.AnlagenNr == anlagenNr)
            .Select(a => new { a.AnlagenNr, a.LockUser }).FirstOrDefaultAsync();
          if (anlageRahmen is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
          // Same check for Rahmenanlagen.
          if (string.IsNullOrEmpty(anlageRahmen.LockUser)) throw new AlvedorInvalidOperationException("Rahmen-Anlage ist nicht durch den aktuellen Benutzer gesperrt.");
          else if (!string.Equals(anlageRahmen.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) throw new AlvedorInvalidOperationException("Rahmen-Anlage ist nicht durch den aktuellen Benutzer gesperrt.");
          break;
      }
    }

    /// <summary>
    /// Returns true only when LockUser is non-empty and differs from the current user ignoring
    /// case. Example: LockUser "XYZ" with user "ABC" gives true; "abc" with "ABC" gives false.
    /// Unlike the other methods, an unknown Anlagenart throws here.
    /// </summary>
    public async Task<bool> LockedByDifferentUserAsync(string anlagenNr, Anlagenart anlagenart)
    {
      _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(LockedByDifferentUserAsync), anlagenNr, anlagenart);
      switch (anlagenart)
      {
        case Anlagenart.WartungAnlage:
          var anlage = await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == anlagenNr)
            .Select(a => new { a.AnlagenNr, a.LockUser }).FirstOrDefaultAsync();
          if (anlage is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
          // An unlocked row returns false, so callers can treat false as "free to edit or own
          // lock".
          if (string.IsNullOrEmpty(anlage.LockUser)) return false;
          else if (!string.Equals(anlage.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) return true;
          // Reached when the lock belongs to the current user; falls through to the final return
          // false.
          break;
        case Anlagenart.WartungGruppenanlage:
          var anlageGruppe = await _ctx.WartungGruppenanlagen.Where(a => a.AnlagenNr == anlagenNr)
            .Select(a => new { a.AnlagenNr, a.LockUser }).FirstOrDefaultAsync();
          if (anlageGruppe is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
          if (string.IsNullOrEmpty(anlageGruppe.LockUser)) return false;
          else if (!string.Equals(anlageGruppe.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) return true;
          // Own Gruppenanlage lock, handled the same way.
          break;
        case Anlagenart.WartungRahmenanlage:
          var anlageRahmen = await _ctx.WartungRahmenanlagen.Where(a => a.AnlagenNr == anlagenNr)
            .Select(a => new { a.AnlagenNr, a.LockUser }).FirstOrDefaultAsync();
          if (anlageRahmen is null) throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
          if (string.IsNullOrEmpty(anlageRahmen.LockUser)) return false;
          else if (!string.Equals(anlageRahmen.LockUser, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase)) return true;
          // Own Rahmenanlage lock, handled the same way.
          break;
        default:
          throw new AlvedorDataException("Anlagenart exisitert nicht.");
      }
      // Reached only from the three break statements after a matching owner.
      return false;
    }
  }
}
