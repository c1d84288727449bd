// Stand-in for UnityEngine.Rigidbody and ForceMode: holds velocity and flags; forces add to the velocity (mass
// 1), nothing is simulated and nothing moves.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += mode == ForceMode.Force ? force * Time.fixedDeltaTime : force;
        }

        public void AddTorque(Vector3 torque)
        {
            angularVelocity += torque * Time.fixedDeltaTime;
        }

        public void Sleep()
        {
        }

        public void WakeUp()
        {
        }
    }
}
