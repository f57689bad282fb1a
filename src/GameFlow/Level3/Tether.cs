/*
 * Builds a vertical chain of segment instances centred on this object and slides the chain
 * downward each frame until Stop is called. Whenever it drifts more than a segment height from the
 * player, it shifts back by one segment, so the chain seems endless.
 */
using UnityEngine;

namespace GameFlow.Level3
{
    public class Tether : MonoBehaviour
    {
        [SerializeField]
        private GameObject tetherPrefab;

        [SerializeField]
        private float unitHeight;

        private GameObject[] tethers;

        [SerializeField]
        private int unitsPerSide = 20;

        [SerializeField]
        private float speed = 10;

        private bool descending = true;

        void Start()
        {
            tethers = new GameObject[unitsPerSide * 2];
            for (int i = 0; i < unitsPerSide * 2; i++)
            {
                tethers[i] = (GameObject) Instantiate(tetherPrefab);
                tethers[i].name = string.Format("{0:00}_{1}", i, tetherPrefab.name);
                tethers[i].transform.parent = transform;
                tethers[i].transform.localPosition = new Vector3(0, (i - unitsPerSide) * unitHeight, 0);
            }
        }

        public void Stop()
        {
            descending = false;
        }

        public Vector3 HighestPosition
        {
            // Second-highest segment: with 20 per side this is index 38, at local height 18 units.
            get { return tethers[unitsPerSide * 2 - 2].transform.position; }
        }
        // Update is called once per frame
        void Update()
        {
            if (!descending) return;
            float deltaHeight = -speed * Time.deltaTime;
            float dist = transform.position.y - Level_Controller.player.transform.position.y;

            // With unitHeight 2, dist -1.9 and a step of -0.2, the sum -2.1 is too low, so the
            // step becomes 1.8.
            if (dist + deltaHeight < -unitHeight)
                deltaHeight += unitHeight;
            else if (dist + deltaHeight > unitHeight)
                deltaHeight -= unitHeight;

            transform.position += new Vector3(0, deltaHeight, 0);
        }
    }
}
