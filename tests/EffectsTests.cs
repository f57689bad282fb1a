/*
 * Tests object and particle pools, terrain particles, weapon trails and the batch bakers' copying
 * by building scenes in code, stepping the engine loop 0.02 s per frame and asserting on what
 * exists and is active. Pools are loaded through Resources as assets and given their size, policy
 * and prefab by reflection before use. Walkers with colliders are moved into and out of a trigger
 * box to drive the terrain particles. The console is captured so NoErrors can fail on any logged
 * "Exception:".
 */
using System;
using System.IO;
using System.Linq;
using Elsaza.Tools.Meshes;
using Pool;
using UnityEngine;
using Xunit;
using static Fields;

// Pools and effects: the pools' warm-up, pooled particles lent and given back, weapon trails, and the mesh tools' data.
public class EffectsTests
{
    /// <summary>
    /// Filled from the constructor on; read by NoErrors and the pool-removal check.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public EffectsTests()
    {
        EngineLoop.Reset();
        Console.SetOut(log);
    }

    [Fact]
    public void PoolBootstrapFillsOnePoolPerFrameAndThePoolsOutliveTheLevel()
    {
        // Four shots and three sparks, the counts checked after the level loads.
        ObjectPool shots = Pool<ObjectPool>("Shots", 4, PoolReusePolicy.None, Prefab<PooledObject>("Shot"));
        ParticlePool sparks = Pool<ParticlePool>("Sparks", 3, PoolReusePolicy.None, Particle("Spark", 0.5f));
        GameObject go = new GameObject("Pools");
        // Inactive while its pool arrays are set, then activated.
        go.SetActive(false);
        PoolBootstrap bootstrap = go.AddComponent<PoolBootstrap>();
        Set(bootstrap, "objectPools", new[] { shots });
        Set(bootstrap, "particlePools", new[] { sparks });
        go.SetActive(true);

        // One frame fills the first pool; two more fill the second, and by then the bootstrap
        // compares equal to null, which Unity's == does for a destroyed object.
        Frames(1);
        Assert.True(shots.IsInitialized);
        Assert.False(sparks.IsInitialized);
        Frames(2);
        Assert.True(sparks.IsInitialized);
        Assert.True(bootstrap == null);

        // After a level load and a frame, the pool roots are still found by name with their
        // inactive children.
        Application.LoadLevel(1);
        Frames(1);
        Transform live = GameObject.Find("Shots").transform;
        Assert.Equal(4, live.childCount);
        Assert.All(live.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        PooledObject shot = shots.Provide(new Vector3(1f, 2f, 3f));
        // A provided object stays under its pool's root, moved to the given position.
        Assert.Same(live, shot.transform.parent);
        Assert.Equal(new Vector3(1f, 2f, 3f), shot.transform.position);
        Assert.Equal(3, GameObject.Find("Sparks").transform.childCount);
        NoErrors();
    }

    [Fact]
    public void PooledParticleFollowsWhatEntersTheTerrainAndGoesBackToItsPoolWhenDone()
    {
        // One puff lasting 5 s, so every later lending reuses the same object.
        ParticlePool dust = Pool<ParticlePool>("Dust", 1, PoolReusePolicy.None, Particle("Puff", 5f));
        Terrain(dust);
        // The terrain box is 4 by 4 around the origin, spanning -2 to 2 on x and z; x = -5 is
        // outside.
        Transform walker = Walker("Walker", new Vector3(-5f, 0f, 0f));

        // At x = -1 the walker's 0.4 sphere is inside the box, so one puff is lent and playing.
        Move(walker, new Vector3(-1f, 0f, 0f));
        PooledParticle puff = Lent(dust).Single();
        Assert.True(puff.GetComponent<ParticleSystem>().isPlaying);
        Move(walker, new Vector3(1f, 0f, 0.5f));
        Assert.Equal(walker.position, puff.transform.position);

        // At x = 5 the walker has left; two more frames later the puff is back in the pool.
        Move(walker, new Vector3(5f, 0f, 0f));
        Frames(2);
        Assert.Empty(Lent(dust));

        // Played where nothing stops it, a particle comes back once its systems have run.
        PooledParticle again = dust.Play(Vector3.zero);
        Assert.Same(puff, again);
        // 200 frames are 4 s, short of the 5 s duration; 60 more make 5.2 s, so the system has
        // stopped and the puff is returned.
        Frames(200);
        Assert.True(again.GetComponent<ParticleSystem>().isPlaying);
        Frames(60);
        Assert.Empty(Lent(dust));
        NoErrors();
    }

    [Fact]
    public void AnEmptyPoolFollowsItsPolicyAndALentObjectDestroyedIsReplaced()
    {
        // Recycling: the second walker takes the first one's particle, and the first lets go of it.
        ParticlePool dust = Pool<ParticlePool>("Dust", 1, PoolReusePolicy.RecycleOldest, Particle("Puff", 5f));
        Terrain(dust);
        Transform first = Walker("First", new Vector3(-5f, 0f, 0f));
        // At z = 3 the sphere reaches only 2.6, still outside the box.
        Transform second = Walker("Second", new Vector3(-5f, 0f, 3f));
        Move(first, new Vector3(-1f, 0f, 0f));
        PooledParticle puff = Lent(dust).Single();
        // The second walker enters while the only puff is lent, so RecycleOldest takes the first
        // walker's puff.
        Move(second, new Vector3(-1f, 0f, 1f));
        Assert.Same(puff, Lent(dust).Single());
        // The first walker leaving does not return the puff, since the second now holds it.
        Move(first, new Vector3(-5f, 0f, 0f));
        Assert.True(puff.gameObject.activeSelf);
        Move(second, new Vector3(0f, 0f, 1.5f));
        Assert.Equal(second.position, puff.transform.position);

        // No policy: nothing to give; resizing: the pool grows by half.
        ObjectPool none = Pool<ObjectPool>("None", 1, PoolReusePolicy.None, Prefab<PooledObject>("A"));
        PooledObject lent = none.Provide();
        Assert.NotNull(lent);
        // With no policy and its one object lent, the pool gives null.
        Assert.Null(none.Provide());
        ObjectPool growing = Pool<ObjectPool>("Growing", 2, PoolReusePolicy.Resize, Prefab<PooledObject>("B"));
        growing.Provide();
        growing.Provide();
        // The third request grows the pool from 2 by half, to 3 children.
        Assert.NotNull(growing.Provide());
        Assert.Equal(3, GameObject.Find("Growing").transform.childCount);

        // A lent object destroyed elsewhere leaves the pool, which makes a new one when asked.
        lent.gameObject.SetActive(true);
        UnityEngine.Object.Destroy(lent.gameObject);
        Frames(1);
        PooledObject replacement = none.Provide();
        Assert.NotNull(replacement);
        Assert.Null(none.Provide());
        Assert.Contains("has been removed from pool 'None'", log.ToString());
        NoErrors();
    }

    [Fact]
    public void WeaponTrailFollowsItsWeaponAndGoesOnceItStopsEmitting()
    {
        Transform weapon = new GameObject("Katana").transform;
        GameObject template = new GameObject("Trail");
        template.transform.parent = weapon;
        template.transform.localPosition = new Vector3(0f, 1f, 0f);
        // The trail template sits 1 unit above the weapon.
        template.AddComponent<WeaponTrail>();

        // As an attack state starts a trail: a copy beside the template, started at once.
        GameObject trail = (GameObject)UnityEngine.Object.Instantiate(template);
        trail.transform.parent = template.transform.parent;
        trail.transform.position = template.transform.position;
        trail.GetComponent<WeaponTrail>().StartTrail();
        // Moves the weapon 0.2 per frame to x = 2; the first point recorded is at x = 0.2, one
        // unit up.
        for (int i = 1; i <= 10; i++)
        {
            weapon.position = new Vector3(i * 0.2f, 0f, 0f);
            Frames(1);
        }
        WeaponTrail swing = trail.GetComponent<WeaponTrail>();
        Assert.True(Vector3.Distance(new Vector3(0.2f, 1f, 0f), swing.mainPoints.First().position) < 1e-4f);
        Assert.True(Vector3.Distance(new Vector3(2f, 1f, 0f), swing.mainPoints.Last().position) < 1e-4f);
        // Six mesh vertices per main point.
        Assert.Equal(swing.mainPoints.Count * 6, trail.GetComponent<MeshFilter>().mesh.vertices.Length);

        swing.emit = false;
        // 20 frames (0.4 s) after emitting stops the copy remains; by 30 (0.6 s) it is destroyed,
        // and the template is left alone.
        Frames(20);
        Assert.True(trail != null);
        Frames(10);
        Assert.True(trail == null);
        Assert.True(template != null);
        NoErrors();
    }

    [Fact]
    public void BatchBakersCopiedWithTheirPrefabKeepTheirOwnBakersAndTargets()
    {
        GameObject root = new GameObject("Bakers");
        MB3_BatchMeshBaker batch = root.AddComponent<MB3_BatchMeshBaker>();
        MB3_MeshBaker baker = new GameObject("Baker").AddComponent<MB3_MeshBaker>();
        baker.transform.parent = root.transform;
        GameObject target = new GameObject("Rock");
        target.transform.parent = root.transform;
        batch.meshBakers = new[] { baker };
        batch.targetGOs = new[] { target };
        MB3_MultiBatchPrefabBaker prefabs = root.AddComponent<MB3_MultiBatchPrefabBaker>();
        GameObject source = Prefab<MeshFilter>("RockSource").gameObject;
        prefabs.meshBakers = new[] { baker };
        prefabs.prefabRows = new[] { new MB3_MultiBatchPrefabBaker.MB3_PrefabBakerRow { sourcePrefab = source } };

        // Instantiating the root remaps references into its own hierarchy to the copies, so both
        // baker components share the copied baker.
        GameObject copy = (GameObject)UnityEngine.Object.Instantiate(root);
        MB3_BatchMeshBaker batchCopy = copy.GetComponent<MB3_BatchMeshBaker>();
        MB3_MultiBatchPrefabBaker prefabsCopy = copy.GetComponent<MB3_MultiBatchPrefabBaker>();
        Assert.Same(copy.transform, batchCopy.meshBakers[0].transform.parent);
        Assert.Same(batchCopy.meshBakers[0], prefabsCopy.meshBakers[0]);
        Assert.Same(copy.transform, batchCopy.targetGOs[0].transform.parent);
        // Each row is a new object, but its source prefab lies outside the hierarchy and stays the
        // same.
        Assert.NotSame(prefabs.prefabRows[0], prefabsCopy.prefabRows[0]);
        Assert.Same(source, prefabsCopy.prefabRows[0].sourcePrefab);
    }

    // ---- the scene

    // A pool asset as the project holds it: settings and prefabs, never placed in a scene.
    static P Pool<P>(string name, int size, PoolReusePolicy policy, PooledObject prefab) where P : Pool.Pool
    {
        // Loaded, never placed in a scene; poolSize, policy and prefabs are private fields set by
        // name.
        P pool = Prefab<P>(name);
        Set(pool, "poolSize", size);
        Set(pool, "policy", policy);
        Set(pool, "prefabs", new[] { prefab });
        return pool;
    }

    static T Prefab<T>(string name) where T : Component
    {
        // Every prefab is looked up under "Prefabs/" in Resources.
        return Resources.Load<T>("Prefabs/" + name);
    }

    static PooledParticle Particle(string name, float duration)
    {
        PooledParticle particle = Prefab<PooledParticle>(name);
        // A non-looping system whose duration sets how long the pooled particle plays before it is
        // returned.
        ParticleSystem system = particle.gameObject.AddComponent<ParticleSystem>();
        system.loop = false;
        system.duration = duration;
        return particle;
    }

    static Terrain_Particles Terrain(ParticlePool pool)
    {
        GameObject go = new GameObject("Terrain");
        // Kept inactive while its trigger box and pool are set, then activated.
        go.SetActive(false);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 2f, 4f);
        Terrain_Particles terrain = go.AddComponent<Terrain_Particles>();
        terrain.particlesPool = pool;
        go.SetActive(true);
        return terrain;
    }

    static Transform Walker(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<SphereCollider>().radius = 0.4f;
        // A kinematic rigidbody lets the walker's sphere raise trigger events with the terrain
        // box.
        go.AddComponent<Rigidbody>().isKinematic = true;
        return go.transform;
    }

    static void Move(Transform walker, Vector3 position)
    {
        walker.position = position;
        // Two frames (0.04 s) pass after each move before the test checks.
        Frames(2);
    }

    // The particles the pool has lent out.
    static PooledParticle[] Lent(ParticlePool pool)
    {
        // Lent particles are the active ones among all children, active or not, of the root that
        // carries the pool's name.
        return GameObject.Find(pool.name).GetComponentsInChildren<PooledParticle>(true).Where(p => p.gameObject.activeSelf).ToArray();
    }

    // ---- frames, log and reflection

    static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step(dt);
    }

    void NoErrors()
    {
        string text = log.ToString();
        int at = text.IndexOf("Exception:", StringComparison.Ordinal);
        // The failure message shows up to 1500 characters from the first logged exception.
        Assert.True(at < 0, at < 0 ? "" : text.Substring(at, Math.Min(1500, text.Length - at)));
    }
}
