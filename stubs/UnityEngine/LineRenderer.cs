// Stand-in for UnityEngine.LineRenderer: keeps the points it is given; draws nothing.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public void SetPositions(Vector3[] positions)
        {
            points = (Vector3[])positions.Clone();
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }
    }
}
