/*
 * Loads its geometry at Start and makes unloading do nothing, so geometry stays.
 */
using UnityEngine;

namespace GameFlow.Level3 {
    public class New_RadialRoom_Controller : RadialRoom_Controller{
        new void Start(){
            LoadGeometry();
        }

        public override void UnloadGeometry() {
            
        }
    }

}
