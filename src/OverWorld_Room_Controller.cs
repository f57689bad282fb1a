/*
 * Makes every overworld room share one set of lights and atmosphere settings. The first room
 * configured after a reset stores its lights, fog, ambient colour and skybox in statics and
 * detaches the lights from its hierarchy. Later rooms destroy their own lights and adopt the
 * stored ones. ClearSkies resets this, so the next configured room becomes the source.
 */
using GameFlow;
using UnityEngine;

public class OverWorld_Room_Controller : SquareRoom_Controller
{
    public static bool isOverWorldSet;
    public static Room_Lights overWorldLights;

    public static Color overworldFogColor;
    public static Color overworldAmbientColor;
    public static float overworldFogDensity;
    public static Material overworldSkybox;

    public override void Configure(int dangerLevel)
    {
        base.Configure(dangerLevel);
        if (!isOverWorldSet)
        {
            isOverWorldSet = true;
            overWorldLights = main_Lights;
            main_Lights.transform.parent = null;
            overworldFogColor = fogColor;
            overworldAmbientColor = ambientColor;
            overworldFogDensity = fogDensity;
            overworldSkybox = skybox;
        }
        else
        {
            if(main_Lights != overWorldLights)
            {
                Destroy(main_Lights.gameObject);
            }
            
            main_Lights = overWorldLights;
            
            fogColor = overworldFogColor;
            ambientColor = overworldAmbientColor;
            fogDensity = overworldFogDensity;
            skybox = overworldSkybox;
        }
    }
    

    public override void SetLights(float ammount)
    {
        // The amount is ignored, and overworld lights always run at 1.
        base.SetLights(1);
    }

    public static void ClearSkies()
    {
      isOverWorldSet = false;
      overworldSkybox = null;
      if(overWorldLights)
      {
         Destroy(overWorldLights.gameObject);
         overWorldLights = null;
      }
    }
}
