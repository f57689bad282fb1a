/*
 * A katana controller variant that adds no behaviour of its own.
 */
using UnityEngine;

public class FireSlicer_Controller : Katana_Controller
{	
}
