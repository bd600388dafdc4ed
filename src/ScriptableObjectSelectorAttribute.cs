using System;
using UnityEngine;

/// <summary>
/// Marks a field that holds an asset of the given ScriptableObject type.
/// </summary>
public class ScriptableObjectSelectorAttribute : PropertyAttribute
{
    public Type type;

    public ScriptableObjectSelectorAttribute(Type _type)
    {
        type = _type;
    }
}
