/*
 * Uses Telly_Controller behaviour unchanged; this subclass declares no members of its own.
 */
using UnityEngine;

public class Slash_Controller : Telly_Controller {
}
