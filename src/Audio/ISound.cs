/*
 * Sound contract that plays either plainly or at a world position given as a Vector3.
 */
using UnityEngine;

namespace Audio
{
    public interface ISound
    {
        void Play();

        void Play(Vector3 pos);
    }
}
