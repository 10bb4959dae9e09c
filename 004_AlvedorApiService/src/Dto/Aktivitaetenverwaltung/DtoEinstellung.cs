/*
 * Activity settings: a default follow-up time of day and an info panel switch.
 */
using System;

namespace Alvedor.Api.Service.Dto.Aktivitaetenverwaltung
{
    public class DtoEinstellungen
    {
        public TimeSpan DefaultWiedervorlageUhrzeit { get; set; }
        public bool InfoPanelAktiv { get; set; }
    }
}
