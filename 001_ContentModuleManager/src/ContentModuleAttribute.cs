/*
 * Marks an assembly with one of four module kinds through an attribute whose kind is fixed at
 * construction.
 */
using System;

namespace Content.ModuleManager;

public enum ModuleType
{
    Client,
    Server,
    Shared,
    Common
}

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class ContentModuleAttribute : Attribute
{
    public ContentModuleAttribute(ModuleType type)
    {
        Type = type;
    }

    public ModuleType Type { get; }
}
