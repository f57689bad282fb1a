/*
 * Character controller that adds nothing to the inherited Telly_Controller behaviour.
 */
using UnityEngine;

public class Prototype_Controller : Telly_Controller {

}
