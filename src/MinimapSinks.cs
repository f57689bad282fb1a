/*
 * Four process-wide boolean sinks, each built with BooleanEmissionPolicy.OrEmissionPolicy. Minimap
 * subscribes to them for boss, pickup, room and secret display; ShowSecretsSink drives its generic
 * icons.
 */
using QuavoVio;
using QuavoVio.Rx;

public static class MinimapSinks
{
    public static readonly PolicySink<bool, bool> ShowBossesSink = new PolicySink<bool, bool>(BooleanEmissionPolicy.OrEmissionPolicy);
    public static readonly PolicySink<bool, bool> ShowRoomsSink = new PolicySink<bool, bool>(BooleanEmissionPolicy.OrEmissionPolicy);
    public static readonly PolicySink<bool, bool> ShowPickupsSink = new PolicySink<bool, bool>(BooleanEmissionPolicy.OrEmissionPolicy);
    public static readonly PolicySink<bool, bool> ShowSecretsSink = new PolicySink<bool, bool>(BooleanEmissionPolicy.OrEmissionPolicy);
}
