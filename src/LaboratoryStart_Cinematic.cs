/*
 * Declares a Cinematic subclass that adds no members, so all its behaviour comes from Cinematic.
 */
using UnityEngine;

public class LaboratoryStart_Cinematic : Cinematic {
}
