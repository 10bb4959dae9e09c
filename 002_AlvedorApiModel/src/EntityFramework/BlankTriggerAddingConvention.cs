/*
 * Model-finalizing convention that walks every entity type once the model is built. Each mapped
 * table, and each extra table fragment from entity splitting, gets a trigger registration named
 * after the table unless one is already declared for it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace Alvedor.Api.Model.EntityFramework;

/// <summary>
/// Meldet jeder Tabelle einen (leeren) Trigger an, damit EF Core auf SQL Server kein OUTPUT ohne INTO erzeugt
/// (die ALVEDOR-Tabellen haben Trigger).
/// </summary>
public class BlankTriggerAddingConvention : IModelFinalizingConvention
{
    public virtual void ProcessModelFinalizing(IConventionModelBuilder modelBuilder, IConventionContext<IConventionModelBuilder> context)
    {
        foreach (var entityType in modelBuilder.Metadata.GetEntityTypes())
        {
            var table = StoreObjectIdentifier.Create(entityType, StoreObjectType.Table);
            // The check skips types without a table, types that already declare a trigger for this
            // table, and derived types under TPH mapping, which share the base type's table.
            if (table != null
                && entityType.GetDeclaredTriggers().All(t => t.GetDatabaseName(table.Value) == null)
                && (entityType.BaseType == null || entityType.GetMappingStrategy() != RelationalAnnotationNames.TphMappingStrategy))
            {
                // The trigger name is the table name plus _Trigger, so table Kunden gets
                // Kunden_Trigger.
                entityType.Builder.HasTrigger(table.Value.Name + "_Trigger");
            }

            // Entity splitting maps one type onto further tables. Each fragment table gets its own
            // trigger by the same rule.
            foreach (var fragment in entityType.GetMappingFragments(StoreObjectType.Table))
            {
                if (entityType.GetDeclaredTriggers().All(t => t.GetDatabaseName(fragment.StoreObject) == null))
                {
                    entityType.Builder.HasTrigger(fragment.StoreObject.Name + "_Trigger");
                }
            }
        }
    }
}
