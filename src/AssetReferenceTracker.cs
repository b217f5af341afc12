/// <summary>
/// An empty public class that declares no fields, methods or behavior.
/// </summary>
public class AssetReferenceTracker { 

}
