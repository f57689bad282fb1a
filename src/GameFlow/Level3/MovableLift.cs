/*
 * Rebuilds the inherited MovablePlatform curves in the editor so the lift goes from its own
 * position to the target and back. Each axis gets an accelerate, cruise and decelerate profile,
 * normalised to 0..1 in time and value, with the axis distance as its scale. Rotation curves are
 * flattened to 1. movementScaleTime ends up as the longest one-way axis duration.
 */
using UnityEngine;

using System;

namespace GameFlow.Level3 {
    internal class MovableLift : MovablePlatform {

        [SerializeField]
        private Transform to;

        [SerializeField]
        private float acceleration = 2;

        [SerializeField]
        private float accelerationTime = 1;

        void OnValidate() {
            // Zeroing movementScaleTime first lets the per-axis maximum below start fresh on every
            // validation.
            ResetScales();
            ResetRotations();

            var pos = transform.position;
            // Without a target the distance is zero, so every axis gets a flat curve.
            var toPos = to == null ? transform.position : to.position;

            var distance = toPos - pos;

            CalculateMovementCurve(distance.x, acceleration, accelerationTime, Axis.X);
            CalculateMovementCurve(distance.y, acceleration, accelerationTime, Axis.Y);
            CalculateMovementCurve(distance.z, acceleration, accelerationTime, Axis.Z);
        }

        void ResetScales() {
            movementScaleX = 1;
            movementScaleY = 1;
            movementScaleZ = 1;
            movementScaleTime = 0;
        }

        void ResetRotations() {
            var rotationKeyframes = new Keyframe[] {
                new Keyframe(0, 1),
                new Keyframe(1, 1),
            };

            rotationX = new AnimationCurve(rotationKeyframes);
            rotationY = new AnimationCurve(rotationKeyframes);
            rotationZ = new AnimationCurve(rotationKeyframes);
        }

        enum Axis{
            X,
            Y,
            Z
        }

        void CalculateMovementCurve(float distance, float accel, float accelTime, Axis axis) {
            var movementScale = distance;
            float movementTime = 0;

            Keyframe[] movementKeys;

            // Axes moving under 0.01 units get a flat curve with scale 0.
            if(Mathf.Abs(distance) < 0.01f) {
                movementScale = 0;
                movementTime = 0;
                movementKeys = new Keyframe[]{
                    new Keyframe(0,0),
                    new Keyframe(1,0)
                };
            } else {
                // This is the distance covered while accelerating from rest for accelTime, a·t²/2.
                // The defaults of 2 and 1 give 1 unit.
                var minDistance = accelTime * accelTime * accel/2;
                // When accelerating plus braking would exceed the distance, a simple up-and-back
                // curve lasting 2·accelTime is used instead.
                if(Mathf.Abs(distance) < minDistance * 2) {
                    Debug.LogWarning("Acceleration distance in lift is more than half the total distance.", gameObject);
                    movementKeys = new Keyframe[] {
                        new Keyframe(0, 0),
                        new Keyframe(0.5f, 1),
                        new Keyframe(1, 0)
                    };
                    movementTime = 2 * accelTime;

                } else {
                    // Worked example: distance 10, accel 2, accelTime 1 give minDistance 1,
                    // maxSpeed 2, cruise distance 8, cruise time 4 and movementTime 6. Then
                    // accelHeight is 0.1 and accelTimeF is 1/12. The factor 2 maps one-way seconds
                    // onto a curve spanning the round trip.
                    var maxSpeed = accel * accelTime;
                    var floatDistance = Mathf.Abs(distance) - 2 * minDistance;
                    var floatTime = floatDistance/maxSpeed;

                    movementTime = floatTime + 2 * accelTime;

                    var accelHeight = minDistance / Mathf.Abs(distance);
                    var accelTimeF = accelTime / (2 * movementTime);

                    movementKeys = new Keyframe[] {
                            new Keyframe(0,0),
                            new Keyframe(accelTimeF,accelHeight),
                            new Keyframe(0.5f-accelTimeF,1-accelHeight),
                            new Keyframe(0.5f,1),
                            new Keyframe(0.5f+accelTimeF,1-accelHeight),
                            new Keyframe(1-accelTimeF, accelHeight),
                            new Keyframe(1,0)
                        };

                    // Each inner key gets tangents from its neighbours' values, weighted by how
                    // near each neighbour is in time. The peak at index Length/2 (3 of 7) is
                    // skipped and keeps the tangents it was created with.
                    for(var i = 1; i < movementKeys.Length - 1; i ++) {
                        if(i == movementKeys.Length/2) {
                            continue;
                        }

                        var totalTime = movementKeys[i+1].time - movementKeys[i-1].time;
                        var percentageBehind = 1 - (movementKeys[i].time - movementKeys[i-1].time)/totalTime;
                        var percentageAhead = 1 - (movementKeys[i+1].time - movementKeys[i].time)/totalTime;
                        movementKeys[i].inTangent = (movementKeys[i-1].value * percentageBehind - movementKeys[i+1].value * percentageAhead) / (movementKeys[i-1].time - movementKeys[i+1].time);
                        movementKeys[i].outTangent = (movementKeys[i+1].value * percentageAhead - movementKeys[i-1].value * percentageBehind) / (movementKeys[i+1].time - movementKeys[i-1].time);
                    }
                }
            }


            switch(axis) {
                case Axis.X:
                    movementX = new AnimationCurve(movementKeys);
                    movementScaleX = movementScale;
                    break;
                case Axis.Y:
                    movementY = new AnimationCurve(movementKeys);
                    movementScaleY = movementScale;
                    break;
                case Axis.Z:
                    movementZ = new AnimationCurve(movementKeys);
                    movementScaleZ = movementScale;
                    break;
                default:
                    throw new InvalidOperationException("Unknown axis value '" + axis + "'.");
            }

            // All axes share the longest duration, so they arrive together.
            if(movementTime > movementScaleTime) {
                movementScaleTime = movementTime;
            }

        }

    }

}
