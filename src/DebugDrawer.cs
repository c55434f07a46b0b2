/*
 * Draws debug lines in the game view through LineDrawer, which owns one LineRenderer on a
 * GameObject it creates, with an optional parent and an optional timed destruction. Each
 * DrawLineInGameView call reuses that renderer and overwrites its two points, colour and width,
 * rebuilding it when Unity reports it as destroyed. The static helpers take the same kinds of
 * arguments, with -1 meaning the line is kept.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class DebugDrawer : MonoBehaviour
{
    public class LineDrawer
    {
        LineRenderer lineRenderer;
        float lineSize;

        List<GameObject> lines = new List<GameObject>();
        public LineDrawer(Transform transf = null, float lineSize = .05f, int destroyAfterXframes = -1)
        {
            GameObject lineObj = new GameObject("LineObj");
            if (transf != null)
            {
                lineObj.transform.SetParent(transf);
            }
            lineRenderer = lineObj.AddComponent<LineRenderer>();

            // -1 keeps the line; any other value, including 0, hands it to DataMonoBehavior's
            // delayed instruction, which destroys the object.
            if(destroyAfterXframes != -1)
            {
                lineObj.AddComponent<DataMonoBehavior>().InstructionWithDelay(destroyAfterXframes, () =>
                    Destroy(lineObj));
            }

            lineRenderer.material = new Material(Shader.Find("Hidden/Internal-Colored"));

            this.lineSize = lineSize;
            lines.Add(lineObj);
        }

        private void init(float lineSize = .05f)
        {
            // Unity's overloaded null check is also true for a renderer whose object was
            // destroyed. The rebuilt object has no parent, and when called from DrawLineInGameView
            // it resets lineSize to the default 0.05, replacing any width given to the
            // constructor.
            if(lineRenderer == null)
            {
                GameObject lineObj = new GameObject("LineObj");
                lineRenderer = lineObj.AddComponent<LineRenderer>();

                lineRenderer.material = new Material(Shader.Find("Hidden/Internal-Colored"));

                this.lineSize = lineSize;
                lines.Add(lineObj);
            }
        }

        public List<GameObject> DrawLineInGameView(Vector3 start, Vector3 end, Color color)
        {
            if (lineRenderer == null)
            {
                init();
            }
            lineRenderer.startColor = color;
            lineRenderer.endColor = color;
            lineRenderer.startWidth = lineSize;
            lineRenderer.endWidth = lineSize;
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(0, start);
            lineRenderer.SetPosition(1, end);

            // Objects are never removed from the list, so it also holds objects from earlier
            // rebuilds that may since have been destroyed.
            return lines;
        }
    }

    public static void DrawLine(Transform transf, Vector3 start, Vector3 end, Color color, int destroyAfterXframes = -1, float lineSize = .05f)
    {
    }

    /// <summary>
    /// Red, with no timed destruction.
    /// </summary>
    public static void DrawLine(Transform transf, Vector3 start, Vector3 end, float lineSize = .05f)
    {
        DrawLine(transf, start, end, Color.red, -1, lineSize);
    }


    public static void DrawCircle(Transform transf, Vector3 start, float radius, int segments, float angle, Color color, int destroyAfterXframe = -1, float lineSize = .05f)
    {
    }

    public static void DrawSphere(Transform transf, Vector3 center, Color color, float scale = .1f, int destroyAfterXframes = 0)
    {
    }
}
