using System;
using Assets.IUnified;
using Sequences;

/// <summary>
/// Serialized field that holds a timed event and gives it as ITimedEvent through Result.
/// </summary>
[Serializable]
public class ITimedEventProxy : IUnifiedContainer<ITimedEvent>
{
}
