/*
 * Adds a boss part that, once its Quassy_Enemy owner has taken damage and is attacking, keeps a
 * phase-dependent number of helper enemies alive by teleporting them in between the boss and the
 * player. Each EnemySpawn slot in spawnedEnemies counts down a staggered cooldown while empty.
 * Once filled, its enemy grows from 0.1 scale and is released to fall and move outward after
 * timeToRelease. Dead children free their slots, and new slots are appended. When the owner's
 * health reaches zero, every child is shrunk away and then destroyed or killed by damage. SetPart
 * must run before Start, and the static helpers act through the last part that ran SetPart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pool;

using Object = UnityEngine.Object;

public class Quassy_Part : EnemyPart {

    /// <summary>
    /// State entered by SetRespawn.
    /// </summary>
    public EnemyState recoverState;

    /// <summary>
    /// State entered by SetTalk.
    /// </summary>
    public EnemyState talkState;

    /// <summary>
    /// Set by SetPart and cleared in OnDestroy only while it still points at this part, so the
    /// static methods reach the most recently set part and need one to exist.
    /// </summary>
    public static Quassy_Part _instance;

    public Transform model;
    /// <summary>
    /// Owner cast in SetPart; FixedUpdate does nothing while it is null.
    /// </summary>
    private Quassy_Enemy qenemy;

    #region SpawnEnemies

    [SerializeField] private Enemy_CharacterController[] possibleEnemies;

    [SerializeField] private Pool.ParticlePool teleportPool;

    [System.Serializable]
    private class EnemySpawn
    {
        public Enemy_CharacterController enemy;
        public float spawnedTime;
        public float toSpawnedTime;

        public EnemySpawn()
        {
            enemy = null;
            spawnedTime = 0f;
            toSpawnedTime = 0f;
        }
    }

    /// <summary>
    /// timeToRelease is the growth time before a child is let go, and half of it is the shrink time
    /// on teardown; timeToSpawn is both the empty-slot cooldown and the stagger between new slots.
    /// </summary>
    [SerializeField] private float timeToRelease = 1f, timeToSpawn = 5f;

    private List<EnemySpawn> spawnedEnemies = new List<EnemySpawn>();

    public float spawnRadious = 3f;

    /// <summary>
    /// Danger budget passed to SelectConfiguration for every spawned enemy.
    /// </summary>
    private int enemyDanger = 200;

    /// <summary>
    /// One dictionary is handed to SelectConfiguration on every spawn, so whatever it records
    /// carries over between spawns.
    /// </summary>
    private Dictionary<string, int> uniquePartsSpawned = new Dictionary<string, int>();

    [SerializeField] private int[] enemiesPerPhase = new int[] { 0, 1, 2, 4 };

    private int EnemiesToSpawn
    {
        get
        {
            // The phase is clamped to the last entry, so with the default table phase 3 and every
            // higher phase give 4 enemies.
            int phase = Mathf.Min(qenemy.Phase, enemiesPerPhase.Length - 1);
            return enemiesPerPhase[phase];
        }
    }
    #endregion

    public override void SetPart()
    {
        // Keeps the model's local offset values while moving it under the owner's model.
        Vector3 localPosition = model.transform.localPosition;
        model.transform.parent = enemy.model;
        model.transform.localPosition = localPosition;
        qenemy = (Quassy_Enemy)enemy;

        model.parent = enemy.model;

        _instance = this;

    }

    // Use this for initialization
    void Start () {

        // EnemiesToSpawn reads qenemy, so SetPart must already have run when this seeds the slots.
        spawnedEnemies = new List<EnemySpawn>();
        RefreshEnemies();
        
	}
    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Appends one slot per required enemy with staggered cooldowns: with timeToSpawn 5 and three
    /// slots they start at 0, -5 and -10, so spawns come just after 5, 10 and 15 seconds of attack
    /// time.
    /// </summary>
    public void RefreshEnemies()
    {
        //Crear los enemigos del listado.
        for (int i = 0; i < EnemiesToSpawn; i++)
        {
            spawnedEnemies.Add(new EnemySpawn()
            {
                toSpawnedTime = -(timeToSpawn * i)
            });
        }

    }
	
	void FixedUpdate () {
        if (qenemy != null)
        {
            // Spawning only begins once the owner has lost some health.
            if (qenemy.currentHealth != qenemy.maxHealth)
            {

                if (qenemy.currentHealth > 0)
                {
                    
                    // Slots only advance in an attack state; in other states cooldowns and growth
                    // pause.
                    if (enemy.currentState.type == EnemyState.StateType.ATTACK)
                    {
                        // i advances only when a slot is kept, because RemoveAt shifts the next
                        // slot into index i.
                        for (int i = 0; i < spawnedEnemies.Count;)
                        {
                            if (spawnedEnemies[i].enemy != null)
                            {
                                if (CheckChildEnemy(spawnedEnemies[i]))
                                {
                                    i++;
                                }
                                else
                                {
                                    spawnedEnemies.RemoveAt(i);
                                }
                            }
                            else
                            {
                                //Se ha borrado el enemigo, cogemos los cooldown en función del número de enemigos.
                                spawnedEnemies[i].toSpawnedTime += Time.deltaTime;
                                // The slot's timer is not reset after spawning; the slot is
                                // removed when its enemy dies and a fresh slot replaces it.
                                if (spawnedEnemies[i].toSpawnedTime > timeToSpawn)
                                {
                                    spawnedEnemies[i].enemy = CreateNewEnemy();
                                }

                                i++;
                            }
                        }

                        // Refills up to the phase count after deaths or a phase rise, staggering
                        // the new slots from zero again.
                        if (spawnedEnemies.Count < EnemiesToSpawn)
                        {
                            int num = EnemiesToSpawn - spawnedEnemies.Count;
                            for (int i = 0; i < num; i++)
                            {
                                spawnedEnemies.Add(new EnemySpawn()
                                {
                                    toSpawnedTime = -(timeToSpawn * i)
                                });
                            }
                        }
                    }
                    
                }
                else if(spawnedEnemies.Count>0)
                {
                    for (int i = 0; i < spawnedEnemies.Count; i++)
                    {
                        if (spawnedEnemies[i] == null)
                            continue;
                        Enemy_CharacterController child = spawnedEnemies[i].enemy;
                        if (child != null)
                        {
                            // A child still parented to this part is shrunk and destroyed; any
                            // other child is faded out and killed through the combat system.
                            if (child.transform.parent == transform)
                            {
                                StartCoroutine(AbortTeleportation(child));
                            }
                            else
                            {
                                StartCoroutine(TeleportAway(child));
                            }
                        }
                    }
                    // Clearing the list makes teardown run once, since later frames fail the Count
                    // check.
                    spawnedEnemies.Clear();
                }
            }
        }
    }

    private IEnumerator AbortTeleportation(Enemy_CharacterController child)
    {
        Vector3 scale = child.transform.localScale;
        float maxScale = Mathf.Max(scale.x, Mathf.Max(child.transform.localScale.y, child.transform.localScale.z));
        // With timeToRelease 1 and a largest axis of 1, rollbackScale starts at 0.5 and drops by
        // deltaTime, so the uniform scale falls from 1 toward the 0.1 floor over half a second
        // before destruction.
        float rollbackTime = timeToRelease / 2f;
        float rollbackScale = maxScale*rollbackTime;
        while (rollbackScale > 0)
        {
            child.transform.localScale = Vector3.one*Mathf.Max(0.1f, rollbackScale/rollbackTime);
            rollbackScale -= Time.deltaTime;
            yield return null;
        }
        Destroy(child.gameObject);
    }

    private IEnumerator TeleportAway(Enemy_CharacterController enemy)
    {
        Vector3 scale = enemy.transform.localScale;
        // Over half of timeToRelease the factor falls from 1 to 0, scaling speed down from 0.5 and
        // size down to at least a tenth of the original, before damage equal to current health is
        // dealt.
        float totalTime = timeToRelease / 2f;
        float time = totalTime;
        enemy.speedFactor = 0.5f;

        teleportPool.Play(enemy.transform.position, enemy.transform.rotation);

        while (time>0)
        {
            float factor = time / totalTime;

            enemy.speedFactor = 0.5f * factor;
            enemy.transform.localScale =  scale*Mathf.Max(0.1f, factor);
            time -= Time.deltaTime;
            yield return null;
        }

        //Matamos a los enemigos
        CombatSystem.DoEnemyDamageWithoutPause(enemy, enemy.currentHealth,
            CombatSystem.Hit_Strength.UNBLOCKABLE, CombatSystem.Damage_Type.DIRECT,
            -enemy.transform.forward, enemy.transform.position);
    }

    private bool CheckChildEnemy(EnemySpawn spawn)
    {
        if (spawn.enemy != null)
        {
            // A dead child returns false so FixedUpdate removes its slot.
            if (spawn.enemy.currentHealth <= 0)
            {
                return false;
            }
        }
        // With timeToRelease 1, a child at 0.25 s is at scale 0.25, and the first step past 1 s
        // releases it.
        if (spawn.spawnedTime < timeToRelease)
        {
            spawn.spawnedTime += Time.deltaTime;
            if (spawn.spawnedTime > timeToRelease)
            {
                ReleaseEnemy(spawn.enemy);
            }
            else
            {
                spawn.enemy.transform.localScale = Vector3.one * Mathf.Max(0.1f, spawn.spawnedTime / timeToRelease);
                // Resetting the state timer on every growth step keeps the child's state from
                // progressing before release.
                spawn.enemy.currentState.currentTimeInOperation = 0f;
            }
        }

        return true;
    }

    private Enemy_CharacterController CreateNewEnemy()
    {
        // Spawns centre on the midpoint between the boss and the player.
        Vector3 toPlayer = Level_Controller.player.transform.position - enemy.transform.position;
        Vector3 startPos = enemy.transform.position + toPlayer*0.5f;

        Vector3 direction;
        Vector3 spawnPoint;
        int tries = 0;

        // Up to five random points within spawnRadious on the world XZ plane are tried, rerolling
        // while a line from the player hits CollidableScenery; the fifth point is used even if
        // blocked.
        do
        {
            direction = Random.insideUnitCircle * spawnRadious;
            spawnPoint = startPos + new Vector3(direction.x, 0, direction.y);
            tries++;
        }
        while(tries<5 && Physics.Linecast(Level_Controller.player.transform.position, spawnPoint, 1 << LayerMask.NameToLayer("CollidableScenery")));

        // Children face the boss-to-player direction.
        Quaternion spawnRotation = Quaternion.LookRotation(toPlayer);
        Enemy_CharacterController enemyPrefab = possibleEnemies[Random.Range(0, possibleEnemies.Length)];
        return SpawnEnemy(enemyPrefab, spawnPoint, spawnRotation);
    }

    private void ReleaseEnemy(Enemy_CharacterController child)
    {
        child.transform.localScale = Vector3.one;
        child.transform.parent = null;
        child.SetFall();

        // Outward direction from this part, flattened against the owner's up axis and normalized;
        // a child straight above or below yields a zero vector.
        Vector3 dir = child.transform.position - transform.position;
        dir -= Vector3.Project(dir, enemy.transform.up);
        dir.Normalize();

        child.currentState.moveDir = dir;
    }

    private Enemy_CharacterController SpawnEnemy(Enemy_CharacterController enemyPrefab,
        Vector3 position, Quaternion rotation)
    {
        Enemy_CharacterController enemy;

        enemy = (Enemy_CharacterController)Object.Instantiate(enemyPrefab,
            position, rotation);
        enemy.gameObject.SetActive(true);

        Enemy_CharacterController.SpawnList spawn = enemy.
            SelectConfiguration(enemyDanger, uniquePartsSpawned);

        enemy.InstantiateEnemy(spawn);

        enemy.SetSpawn();
        // Starts at the same 0.1 scale that the growth in CheckChildEnemy uses as its floor.
        enemy.transform.localScale = Vector3.one * 0.1f;
        
        teleportPool.Play(position, rotation);

        return enemy;

    }

    /// <summary>
    /// These static helpers need a part to have run SetPart and not yet been destroyed.
    /// </summary>
    public static void SetTalk()
    {
        _instance.enemy.SetState(_instance.talkState);
    }

    public static void SetWalk()
    {
        _instance.enemy.SetWalk();
    }

    public static void SetRespawn()
    {
        _instance.enemy.SetState(_instance.recoverState);
    }
}
