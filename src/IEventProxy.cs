using System;
using Assets.IUnified;
using Sequences;

/// <summary>
/// Serialized field that holds an event, whether a scene component or a plain object, and gives it
/// as IEvent through Result.
/// </summary>
[Serializable]
public class IEventProxy : IUnifiedContainer<IEvent>
{
}
