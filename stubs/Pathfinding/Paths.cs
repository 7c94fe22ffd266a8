// Stand-in for the A* Pathfinding Project: path requests and the Seeker. A path is a straight
// line from its start to its end; AstarPath works it out and calls back on a later frame.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public OnPathDelegate callback;

        internal Seeker seeker;
        internal OnPathDelegate seekerCallback;

        // There is no path pool here, so claiming and releasing keep nothing.
        public void Claim(object o) {}

        public void Release(object o) {}

        public float GetTotalLength()
        {
            float length = 0;
            for (int i = 1; i < vectorPath.Count; i++) length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            return length;
        }

        internal virtual void Calculate() {}

        internal virtual void ReturnPath()
        {
            if (callback != null) callback(this);
            // A destroyed seeker gets no answer.
            if (seeker != null && seekerCallback != null) seekerCallback(this);
        }
    }

    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            return new ABPath { startPoint = start, endPoint = end, callback = callback };
        }

        internal override void Calculate()
        {
            vectorPath = new List<Vector3> { startPoint, endPoint };
        }
    }

    public class RandomPath : ABPath
    {
        // Lengths are in path cost units: 1000 to a world unit.
        public int searchLength;
        public int spread;
        // 1 heads straight to the aim, 0 in a random direction.
        public float aimStrength;
    }

    public class FleePath : RandomPath
    {
        public Vector3 avoid;

        public static FleePath Construct(Vector3 start, Vector3 avoid, int searchLength, OnPathDelegate callback = null)
        {
            return new FleePath { startPoint = start, avoid = avoid, searchLength = searchLength, callback = callback };
        }

        // Runs searchLength away from the avoided point, turned by a random angle as aimStrength
        // allows, then moved by up to spread, and kept on the grid.
        internal override void Calculate()
        {
            var away = Flat(startPoint - avoid);
            var angle = Random.Range(-Mathf.PI, Mathf.PI) * (1f - Mathf.Clamp(aimStrength, 0, 1));
            var cos = Mathf.Cos(angle);
            var sin = Mathf.Sin(angle);
            var direction = new Vector3(away.x * cos - away.z * sin, 0, away.x * sin + away.z * cos);
            var end = startPoint + direction * (searchLength / 1000f);
            var offset = Random.Range(0f, spread / 1000f);
            var offsetAngle = Random.Range(-Mathf.PI, Mathf.PI);
            end = end + new Vector3(Mathf.Cos(offsetAngle), 0, Mathf.Sin(offsetAngle)) * offset;
            endPoint = AstarPath.active == null ? end : ((GridGraph)AstarPath.active.graphs[0]).Clamp(end);
            base.Calculate();
        }

        // The x/z direction of the vector, or +x when it has none.
        static Vector3 Flat(Vector3 v)
        {
            v.y = 0;
            var length = v.magnitude;
            return length > 0.0001f ? v / length : new Vector3(1, 0, 0);
        }
    }

    public class MultiTargetPath : ABPath
    {
        public Vector3[] targetPoints;
        public OnPathDelegate[] callbacks;

        public static MultiTargetPath Construct(Vector3 start, Vector3[] targets, OnPathDelegate[] callbacks, OnPathDelegate callback = null)
        {
            return new MultiTargetPath { startPoint = start, targetPoints = targets, callbacks = callbacks, callback = callback };
        }

        // Each target's callback gets its own path from the start to that target.
        internal override void ReturnPath()
        {
            for (int i = 0; i < targetPoints.Length; i++)
            {
                var path = ABPath.Construct(startPoint, targetPoints[i]);
                path.Calculate();
                if (callbacks != null && i < callbacks.Length && callbacks[i] != null) callbacks[i](path);
            }
            base.ReturnPath();
        }
    }

    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Path p, OnPathDelegate callback = null)
        {
            p.seeker = this;
            p.seekerCallback = callback;
            AstarPath.StartPath(p);
            return p;
        }
    }
}
