/*
 * Holds a closed 2D outline as an ordered list of points. While the object is selected in the
 * editor outside play mode, it draws that outline at the object's position. The constructor seeds
 * a 50 by 1 rectangle with x from -25 to 25 and y from -1 to 0.
 */
using System.Collections.Generic;

using UnityEngine;

public class CrossSection : MonoBehaviour {

    public string Name;
    public List<Vector2> points = new List<Vector2>();

    public CrossSection() {
        Name = "Default";
        AddPoint(new Vector2(-25f, -1f));
        AddPoint(new Vector2(25f, -1f));
        AddPoint(new Vector2(25f, 0f));
        AddPoint(new Vector2(-25f, 0f));
    }

    public Vector2[] Points {
        get {
            // Returns a fresh array copy, so changing it does not alter the stored list.
            Vector2[] array = new Vector2[points.Count];
            int i = 0;
            foreach (Vector2 v in points) {
                array[i] = v;
                i++;
            }
            return array;
        }
    }

    public int Length {
        get {
            return points.Count;
        }
    }

    public void AddPoint(Vector2 p) {
        points.Add(p);
    }

    public void InsertPoint(Vector2 p, int index) {
        points.Insert(index, p);
    }

    void OnDrawGizmosSelected() {

        if (Application.isPlaying == false) {

            Vector3 v1 = new Vector3();
            Vector3 v2 = new Vector3();
            // Draws each edge between neighbouring points, the first in green to mark where the
            // outline starts; points are offset by the position only, ignoring rotation and scale.
            for (int i = 0; i < points.Count - 1; i++) {

                v1.x = transform.position.x + points[i].x;
                v1.y = transform.position.y + points[i].y;
                v1.z = transform.position.z;

                v2.x = transform.position.x + points[i + 1].x;
                v2.y = transform.position.y + points[i + 1].y;
                v2.z = transform.position.z;

                if (i == 0) {
                    Debug.DrawLine(v1, v2, Color.green);
                } else {
                    Debug.DrawLine(v1, v2);
                }

            }

            // The closing edge runs from the last point back to the first, in red; this needs at
            // least one point, and with exactly one the line has zero length.
            v1.x = transform.position.x + points[points.Count - 1].x;
            v1.y = transform.position.y + points[points.Count - 1].y;
            v1.z = transform.position.z;

            v2.x = transform.position.x + points[0].x;
            v2.y = transform.position.y + points[0].y;
            v2.z = transform.position.z;
            Debug.DrawLine(v1, v2, Color.red);
        }

    }

}
