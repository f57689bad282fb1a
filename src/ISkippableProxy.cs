using System;
using Assets.IUnified;
using Sequences;

/// <summary>
/// Serialized field that holds something skippable and gives it as ISkippable through Result.
/// </summary>
[Serializable]
public class ISkippableProxy : IUnifiedContainer<ISkippable>
{
}
