/*
 * Maps type names to Types; GetType(string) overloads object.GetType() in implementers.
 */
using System;
using System.Collections.Generic;

public interface IGraphNodeConstructor
{
    void CompileTypes();

    Type GetType(string typeName);
}
