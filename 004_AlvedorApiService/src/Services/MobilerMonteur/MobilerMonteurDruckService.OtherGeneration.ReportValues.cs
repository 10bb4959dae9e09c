/*
 * Fills report-only fields of an assignment DTO before printing and looks up a stored employee
 * signature. AddAdditionalValuesToReport sets a customer-signature flag, combines key count and
 * key code, stamps the current time, assigns each position's fitter name from the database, then
 * narrows positions to the selected ids. GetMitarbeiterSignatur resolves a signature Guid through
 * a helper and returns whether a matching stored signature exists, plus its Bild value.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.GenMobileMonteur;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.GenMobileMonteur;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Maui;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Filters;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using Alvedor.Api.Shared.Helper;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurDruckService : DruckService, IMobilerMonteurDruckService
    {
        private DtoMontageauftrag  AddAdditionalValuesToReport(DtoMontageauftrag dto, int mitarbeiterId, List<int> selectedPositions)
        {
            // Flag is "1" when a customer signature string is present, "0" when it is null or
            // empty.
            dto.AZByRalfTelremex2_3_a_Kundensignatur_ = !string.IsNullOrEmpty(dto.KundeSignatur) ? "1" : "0";
            dto.AZByRalfTelremex2_3_b_Schluesseldaten_ = dto.SchluesselStueckzahl;

            dto.AZByRalfTelremex2_3_b_Schluesseldaten_ += dto.SchluesselCode;

            dto.GenZeitstempelHeute_ = DateTime.Now;

            dto.Positionen.ForEach(s =>
            {
                // Runs one query per position; takes the first fitter name matching both
                // assignment id and PosNr, or null if none exists.
                s.Personal_ = (from j in Context.MontMonteure
                              where j.MontageauftragId == dto.Id
                              && j.PosNr == s.PosNr
                              select j.Name).FirstOrDefault();
            });

            // Filtering comes after the name lookup; a null or empty selection keeps every
            // position.
            if (selectedPositions != null && selectedPositions.Count > 0)
            {
                dto.Positionen = dto.Positionen.Where(p => selectedPositions.Contains(p.Id)).ToList();
            }

            return dto;
        }

        private 
            (bool, string) GetMitarbeiterSignatur(int? mitarbeiterId, int? montageauftragId, List<int> selectedPositions)
        {
            // Null ids fall back to 0 before calling the helper.
            int monteurId = mitarbeiterId ?? 0;
            
            Guid OriginalSignature = Helper.MobilerMonteurSignatureHelper.GetSignature(Context, montageauftragId ?? 0, monteurId, selectedPositions);

            // An empty Guid from the helper, or one with no stored row, yields false and an empty
            // string.
            bool hasSignature = OriginalSignature != default(Guid) && Context.MontSignaturen.Any(s => s.Guid == OriginalSignature);

            string signatureString = hasSignature
                ? Context.MontSignaturen.Where(s => s.Guid == OriginalSignature).Select(s => s.Bild).FirstOrDefault()
                : string.Empty;

            return(hasSignature, signatureString);        
        }
    }
}
