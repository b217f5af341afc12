/*
 * Specializes the item view model for material definitions, reading material-only fields such as
 * the evolution flag and the drop name and description keys through a cast of the shared
 * definition. The drop name fills the item's star level into its localized text, and a static
 * comparison orders materials by the evolution flag.
 */
using Lornetro;
using TalviNia;

public class MaterialViewModel : ItemViewModel
{
    public MaterialViewModel()
    {
    }

    /// <summary>
    /// The as cast yields null when the stored definition is not a material definition.
    /// </summary>
    public SimMaterialDefinition SimDefinition
    {
        get { return simDefinition as SimMaterialDefinition; }
    }

    public bool IsEvoMaterial
    {
        get { return (SimDefinition.isEvolutionMaterial); }
    }

    public string DropName
    {
        get
        {
            // Replaces the m_numberOfStars placeholder in the drop-name text with this item's star
            // level.
            return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locNameDrop, new[] {"m_numberOfStars"}, new object[] {StarLevel}, true);
        }
    }

    public string DropDescription
    {
        get { return LocManager.Instance.GetLocString(SimDefinition.locDescriptionDrop); }
    }

    /// <summary>
    /// Compares the evolution flags as booleans, where false sorts before true, so non-evolution
    /// materials come first.
    /// </summary>
    public static int EvolutionMaterialSortAsc(MaterialViewModel x, MaterialViewModel y)
    {
        SimMaterialDefinition matDef1 = x.SimDefinition;
        SimMaterialDefinition matDef2 = y.SimDefinition;

        return matDef1.isEvolutionMaterial.CompareTo(matDef2.isEvolutionMaterial);
    }
}
