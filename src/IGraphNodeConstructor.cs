using System;
using System.Collections.Generic;

public interface IGraphNodeConstructor
{
    string[] TypeNames { get; }

    string[] FilteredTypeNames { get; set; }

    void CompileTypes();

    IDictionary<Type, string[]> GetTypeTagsMap();

    Type GetType(string typeName);
}
