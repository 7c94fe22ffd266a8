/*
 * A scene marker for spawning: on Start it caches its top-down position as a 2D point, and it
 * yields random offsets within an angular sector.
 */
using System;
using UnityEngine;
using GameCore.Common;
using GameCore.Data.Config;
using GameCore.Tools;

namespace GameCore.Data
{
    public class SpawnPoint: MonoBehaviour
    {
        public SpawnType type;
        public bool ignore;
        public bool hidden;
        [Range(0f, 360f)]
        public float direction;
        [Range(0f, 360f)]
        public float angleRange;
        [Range(0f, 100f)]
        public float distance;
        
        public Point position { get; private set; }

       
        void Start()
        {
            position = GeomUtils.ConvertTopDownTo2D(transform.position);
    }

        public Point randomPoint
        {
            get
            {
                // The spread is half of angleRange on each side: with y rotation 90, direction 30
                // and angleRange 60, the angle falls between 0 and 60. The result is scaled by
                // distance, and position is not added.
                float direction = this.transform.eulerAngles.y - 90 + this.direction + UnityEngine.Random.Range(-this.angleRange, this.angleRange) * 0.5f;
                return Point.FromAngle(direction) * this.distance;
            }
        }
    }
}
