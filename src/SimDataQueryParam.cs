/// <summary>
/// The sim data fields that lookups are asked by.
/// </summary>
public enum SimDataQueryParam
{
	SimFragmentDefinition__quantityRequired,
}
