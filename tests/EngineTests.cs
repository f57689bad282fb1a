/*
 * Advances scene components through EngineLoop frame steps and checks their effect on transforms,
 * object lifetime and particle placement. Each test builds objects with AddComponent, runs Frames
 * to advance time, and asserts on the state that results.
 */
using UnityEngine;
using Xunit;

// The engine stand-in running the project's own components.
public class EngineTests
{
    public EngineTests()
    {
        // xUnit makes a new instance for every test, so each test starts from an empty loop with
        // no objects left over from an earlier test.
        EngineLoop.Reset();
    }

    static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(dt);
        }
    }

    [Fact]
    public void RotatorTurnsItsTransformAsFramesPass()
    {
        var rotator = new GameObject("rotator").AddComponent<Rotator>();
        rotator.Yrotation = 90f;
        var before = rotator.transform.forward;

        // Ten frames of 0.02 s add up to 0.2 s. The one-degree threshold only requires some turn,
        // not an exact rate.
        Frames(10);

        Assert.True(Vector3.Angle(before, rotator.transform.forward) > 1f);
    }

    [Fact]
    public void AlwaysFaceUpResetsRotationOnTheFixedStep()
    {
        var faceUp = new GameObject("faceUp").AddComponent<AlwaysFaceUp>();
        faceUp.transform.rotation = Quaternion.Euler(30f, 45f, 10f);

        Frames(1);

        Assert.Equal(Quaternion.identity, faceUp.transform.rotation);
    }

    [Fact]
    public void ParticleEliminatorDestroysItsObjectOnceTheParticlesStop()
    {
        var effect = new GameObject("effect");
        var particles = effect.AddComponent<ParticleSystem>();
        particles.loop = false;
        particles.duration = 1f;
        particles.Play();
        effect.AddComponent<Particle_Eliminator>();

        // 25 frames are 0.5 s, still inside the 1 s duration. Unity's overloaded == makes a
        // destroyed object compare equal to null, which the second check relies on.
        Frames(25, 0.02f);
        Assert.True(effect != null);

        // 100 more frames bring the total to 2.5 s, well past the 1 s duration.
        Frames(100, 0.02f);
        Assert.True(effect == null);
    }

    [Fact]
    public void FallingWaterMovesItsParticlesToTheBoxOnItsWaterLayer()
    {
        var water = new GameObject("water").AddComponent<FallingWater>();
        water.plane = new GameObject("plane").AddComponent<MeshRenderer>();
        water.waterParticles = new GameObject("particles").AddComponent<ParticleSystem>();
        water.waterOrigin = new GameObject("origin").transform;
        water.waterOrigin.position = new Vector3(0f, 10f, 0f);
        water.waterDistance = 20f;
        water.waterLayers = LayerMask.GetMask("Water");

        var other = new GameObject("other").AddComponent<BoxCollider>();
        other.gameObject.layer = LayerMask.NameToLayer("CollidableScenery");
        other.transform.position = new Vector3(0f, 5f, 0f);
        Frames(2);
        // The box at y 5 is not on waterLayers, so the particles stay at their own default
        // position of zero.
        Assert.Equal(Vector3.zero, water.waterParticles.transform.position);

        var pool = new GameObject("pool").AddComponent<BoxCollider>();
        pool.gameObject.layer = LayerMask.NameToLayer("Water");
        pool.transform.position = new Vector3(0f, 2f, 0f);
        Frames(2);
        // A default unit box centred at y 2 has its top face at 2.5. That face lies within
        // waterDistance 20 of the origin at y 10.
        Assert.Equal(new Vector3(0f, 2.5f, 0f), water.waterParticles.transform.position);
    }
}
