/*
 * Grenade that turns into a stationary disco ball instead of detonating. It flies like the base
 * grenade until launchTime. Explode then saves the current music tracks, plays its own clip,
 * lights up, spins and applies enemy modifiers that last musicDuration. While the disco runs it
 * holds still and resets the controller's launchtimer each step, so no new ball readies. After
 * musicDuration, MusicOff restores the saved tracks and destroys the ball.
 */
using System;
using System.Linq;
using UnityEngine;

public class DiscoBomb_Launchable : GrenadeLaunchable
{
    bool discoOn = false;
    public AudioClip musicClip;
    public AudioSource source;

    AudioClip mainLoop;
    AudioClip mainIntro;
    AudioClip combatLoop;
    public Rotator rotator;
    public float musicDuration = 15;
    public GameObject[] lights;
    public override void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount)
    {
        base.DoLaunch(launchType, launcher, target, amount);
        discoOn = false;
        // The duration comes from the controller's upgradable musicLength and replaces the
        // serialized default.
        musicDuration = ((DiscoBallController)launcher).musicLength;
    }
    private void FixedUpdate()
    {
        if(inLaunch && !discoOn) {
            switch (typeOfLaunch) {
                case LaunchableWeaponController.CENTER_LAUNCH:
                    // Both curve components use launchSpeed; the center launch uses the soft
                    // curves and the alt launch the hard ones.
                    Vector3 movSoft = dirUp * groundVerticalCurveSoft.Evaluate(timer / launchTime) * launchSpeed + 
                        dir * groundHorizontalCurveSoft.Evaluate(timer / launchTime) * launchSpeed;
                    RigidBody.velocity = movSoft;
                break;

                case LaunchableWeaponController.ALT_LAUNCH:
                    Vector3 movHard = dirUp * groundVerticalCurveHard.Evaluate(timer / launchTime) * launchSpeed
                        + dir * groundHorizontalCurveHard.Evaluate(timer / launchTime) * launchSpeed;
                    RigidBody.velocity = movHard;
                break;

                case LaunchableWeaponController.GROUND_LAUNCH:
                RigidBody.velocity = dir * launchSpeed;
                break;
                case LaunchableWeaponController.GROUND_SLAM_LAUNCH:
                RigidBody.velocity = dir * launchSpeed;
                break;
            }
            discoOn = false;
            timer += Time.deltaTime;
            shotCollider.enabled = true;
            // After launchTime the grenade switches to disco mode rather than exploding.
            if(timer > launchTime){
                //do explode
                Explode();
            }
        }
        else if(discoOn)
        {
            // timer restarts at zero in Explode and now counts music time.
            transform.rotation = Quaternion.identity;
            timer += Time.deltaTime;
            RigidBody.velocity = Vector3.zero;
            if(timer > musicDuration){
                //end music
                MusicOff();
            }
            // Keeps DiscoBallController's delay from elapsing while the music plays.
            launcher.launchtimer = 0;
        }
    }
    void MusicOff(){
        // Restores the intro and loop together when an intro was saved, otherwise just the loop,
        // and then the combat track.
        if(mainIntro != null){
            MainAudioController.ChangeMusicWithIntro(mainIntro, mainLoop);
        }
        else{
            MainAudioController.ChangeMusic(mainLoop);
        }
        MainAudioController.ChangeCombat(combatLoop);
        Destroy(gameObject);
    }
    protected override void Explode()
    {
        // Guard so the disco starts only once.
        if(!discoOn){
            transform.rotation = Quaternion.identity;
            rotator.enabled = true;
            foreach(GameObject Light in lights){
                Light.SetActive(true);
            }
            discoOn = true;
            timer = 0;
            mainLoop = MainAudioController._sourceMainMusic.clip;
            mainIntro = MainAudioController._sourcePreLoopMusic.clip;
            combatLoop = MainAudioController._sourceCombatMusic.clip;
            // The disco clip replaces the combat track when combat is pending, and the main music
            // otherwise.
            if(!MainAudioController.goingToCombat)
                MainAudioController.ChangeMusic(source.clip);
            else
                MainAudioController.ChangeCombat(source.clip);

            Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadious, (int)explosionLayers);
            foreach(Collider col in cols){
                Enemy_CharacterController enemyController = CombatSystem.GetEnemyController(col);
                if(enemyController && enemyMod){
                    GameObject mod = (GameObject) Instantiate(enemyMod, enemyController.transform.position, Quaternion.identity);
                    mod.transform.parent = enemyController.transform;
                    Enemy_Modifier enemMod = mod.GetComponent<Enemy_Modifier>();
                    enemMod.modifierLength = musicDuration;
                    // The modifier length matches the music, and an enemy that already holds this
                    // modifier type is not given another.
                    if(!enemyController.modifier_Types.Contains(enemMod.GetType()))
                        enemyController.AddModifier(mod.GetComponent<Enemy_Modifier>());
                }
            }
        }
    }
}
