/*
 * Looks up scene points by a number taken from the names of this object's direct children. The
 * dictionary is built lazily on the first lookup, and the same points are kept in a serializable
 * list for the inspector.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class MissionPoints : MonoBehaviour {

    private static MissionPoints _instance;
    public static MissionPoints instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<MissionPoints>();
            }
            return _instance;
        }
    }

    [System.Serializable]
    public class Point {
        public string key;

        public Transform t_point;

        public Point( string newKey, Transform new_t_point) {
            key = newKey;
            t_point = new_t_point;
        }

    }



    public List<Point> points;

    /// <summary>
    /// This field is not serialized, so it is null after load until InitPoints runs.
    /// </summary>
    Dictionary<string, Transform> Points;


    [ContextMenu("InitPoints")]
    public void InitPoints() {
        if (points == null) {
            points = new List<Point>();
        } else {
            points.Clear();
        }

        Points = new Dictionary<string, Transform>();

        for (int i = 0; i < transform.childCount; i++) {
            Transform point = transform.GetChild(i);

            // The key is the first run of digits in the child's name, so "Spawn12a" gives "12". A
            // name whose digits repeat another child's makes Dictionary.Add throw.
            string key = Regex.Match(point.name, @"[0-9]+").Value;

            points.Add( new Point(key, point));

            Points.Add(key, point); 
        }
    }

    /// <summary>
    /// Returns null for an unknown key instead of throwing.
    /// </summary>
    public Transform this[string key] {
        get {
            if (Points == null) {
                InitPoints();
            }

            if (Points.ContainsKey(key)) {
                return (Points[key]);
            }

            return null;
        }
    }

    public bool Contains( string key) {
        if (Points == null) {
            InitPoints();
        }

        return (Points.ContainsKey(key));
    }
}
