namespace Alvedor.Api.Service.Services.Wartungswesen
{
    using System;
    using System.Linq;
    using Alvedor.Api.Model.Entities;
    using Alvedor.Api.Model.Entities.Wartungswesen;
    using Alvedor.Api.Model.Values;
    using Alvedor.Api.Model.Values.Wartungswesen;
    using Alvedor.Api.Service.Dto.Wartungswesen;
    using Alvedor.Api.Service.Extensions.QueryableExtensions;
    using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Logging;
    using Nito.AsyncEx;

    internal partial class WartungVertragService : IWartungVertragService
    {
        private static readonly AsyncLock Lock = new ();

        private static void SetStandardVertragsEntitys(DtoVertrag vertrag, WartungVertraege entity)
        {
            entity.AnlagenNummer = vertrag.AnlagenNummer;
            entity.Anlagenart = vertrag.Anlagenart;
            entity.Bezeichnung = vertrag.Bezeichnung;
            entity.Beschreibung = vertrag.Beschreibung;
            entity.Text = vertrag.Text;
            entity.Datum = vertrag.Datum;
            entity.Beginn = vertrag.Beginn;
            entity.Ende = vertrag.Ende;
            entity.Betrag = vertrag.Betrag;
            entity.BetragZuvor = vertrag.BetragZuvor;
            entity.LetztePreisAenderung = vertrag.LetztePreisAenderung;
            entity.NaechstePreisErhoehung = vertrag.NaechstePreisErhoehung;
            entity.IntervalErhoehung = vertrag.IntervalErhoehung;
            entity.ErhoehungsArt = vertrag.ErhoehungsArt;
            entity.Erhoehung = vertrag.Erhoehung;
            entity.VertragGedrucktAm = vertrag.VertragGedrucktAm;
            entity.KalkStunden = vertrag.KalkStunden;
            entity.Rechnungsmonat = vertrag.Rechnungsmonat;
            entity.Rechnungszyklus = vertrag.RechnungszyklusInMonaten;
            entity.Selekt = vertrag.Selekt;
            entity.LetzteRechnung = vertrag.LetzteRechnung;
            entity.AbteilungsNr = vertrag.AbteilungsNr;
            entity.Kondition = vertrag.Kondition;
            entity.KuendigungsGrund = vertrag.KuendigungsGrund;
            entity.KuendigungsDatum = vertrag.KuendigungsDatum;
            entity.LetzterLeistungsMonat = vertrag.LetzterLeistungsMonat;
            entity.Benutzerfeld1 = vertrag.Benutzerfeld1;
            entity.Benutzerfeld2 = vertrag.Benutzerfeld2;
            entity.Benutzerfeld3 = vertrag.Benutzerfeld3;
            entity.Benutzerfeld4 = vertrag.Benutzerfeld4;
            entity.Benutzerfeld5 = vertrag.Benutzerfeld5;
            entity.Benutzerfeld6 = vertrag.Benutzerfeld6;
            entity.Benutzerfeld7 = vertrag.Benutzerfeld7;
            entity.Benutzerfeld8 = vertrag.Benutzerfeld8;
            entity.Benutzerfeld9 = vertrag.Benutzerfeld9;
            entity.Benutzerfeld10 = vertrag.Benutzerfeld10;
            entity.AbweichendeRechnungsAdresse = vertrag.AbweichendeRechnungsAdresse;
            entity.AutomatischeErhoehungAktiv = vertrag.AutomatischeErhoehungAktiv;
            entity.Status = vertrag.AngebotAbgelehnt == true ? VertragStatusArt.Storniert : vertrag.Status;
            entity.VertragZurueck = vertrag.VertragZurueck;
            entity.AbrechnungNachErbrachterLeistung = vertrag.AbrechnungNachErbrachterLeistung;
            entity.ExterneAuftragsnummer = vertrag.ExterneAuftragsnummer;
        }

#if OTHER_VERSION // andere Version der Statusumrechnung (ResolvedVertragStatus.Bereit/SignedOff/Vetoed … gibt es nicht); SetStandardVertragsEntitys nimmt DtoVertragBase.Status
        [Obsolete]
        private static VertragStatusArt GetObsoleteStatus(ResolvedVertragStatus? vertragResolvedStatus)
        {
            return vertragResolvedStatus switch
            {
                ResolvedVertragStatus.Bereit => VertragStatusArt.Information,
                ResolvedVertragStatus.Significant => VertragStatusArt.Information,
                ResolvedVertragStatus.SignedOff => VertragStatusArt.Abgeschlossen,
                ResolvedVertragStatus.Storniert => VertragStatusArt.Storniert,
                ResolvedVertragStatus.Closed => VertragStatusArt.Abgeschlossen,
                ResolvedVertragStatus.Vetoed => VertragStatusArt.Veto,
                ResolvedVertragStatus.Importfehler => VertragStatusArt.Erinnerung1,
                ResolvedVertragStatus.Erinnerung => VertragStatusArt.Guoting,
                _ => VertragStatusArt.Information,
            };
        }
#endif

        private IQueryable<WartungVertraege> BaueAbfrage(IQueryable<WartungVertraege> query, DtoVertragFilter filter)
        {
            query = query.WhereVertragAktiv();

            if (filter.AutomatischerDruck)
            {
                query = query.Where(v => v.NaechstePreisErhoehung <= filter.AutomatischerDruckFaelligkeitBis);
                query = query.Where(v => v.AutomatischeErhoehungAktiv);
            }
            else
            {
                query = query.Where(v => !v.AutomatischeErhoehungAktiv);

                if (filter.Anlagenart != null)
                {
                    query = query.Where(v => (int?)v.Anlagenart == (int?)filter.Anlagenart);
                }

                if (filter.Brennstoffart != null)
                {
                    query = query.Where(v => v.Anlagenart == Anlagenart.Wartung && ((WartungVertraegeAnlage)v).Anlage.Brennstoffart == filter.Brennstoffart);
                }

                if (filter.BetragVon.HasValue)
                {
                    query = query.Where(v => v.Betrag >= filter.BetragVon);
                }

                if (filter.BetragBis.HasValue)
                {
                    query = query.Where(v => v.Betrag <= filter.BetragBis);
                }

                if (filter.AnzahlMonateBeginn.HasValue)
                {
                    query = query.Where(v => v.Beginn != null && v.Beginn.Value.Date <= DateTime.Now.AddMonths(-(int)filter.AnzahlMonateBeginn) && v.Beginn.Value <= DateTime.Now);
                }

                if (filter.AnzahlMonateLetzteErhoehung.HasValue)
                {
                    query = query.Where(v => v.LetztePreisAenderung != null && v.LetztePreisAenderung.Value.Date <= DateTime.Now.AddMonths(-(int)filter.AnzahlMonateLetzteErhoehung) && v.LetztePreisAenderung.Value <= DateTime.Now);
                }

                if (filter.VertragSelekt != null)
                {
                    query = query.Where(v => v.Selekt == filter.VertragSelekt);
                }
            }

            return query;
        }
    }
}
