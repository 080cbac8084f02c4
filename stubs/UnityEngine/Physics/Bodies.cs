// Stand-in for Unity's Rigidbody2D and HingeJoint2D: bodies that Physics2D.Simulate moves, joints that hold two bodies together.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    // The body's pose is its transform's pose. Dynamic bodies fall with gravity and are pushed by contacts and joints;
    // kinematic bodies move by their velocity only; static bodies stay put.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity; // degrees per second
        public float mass = 1f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool simulated = true;
        public bool freezeRotation;
        Vector2 force; // added since the last step (AddForce)

        public Rigidbody2D() { Physics2D.bodies.Add(this); }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return (Vector2)transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        // The body turns about its origin, which stands for its centre of mass.
        public Vector2 worldCenterOfMass { get { return position; } }

        public void AddForce(Vector2 force) { this.force += force; }
        public void SetRotation(float angle) { rotation = angle; }

        internal bool InWorld { get { return simulated && !destroyed && gameObject.activeInHierarchy; } }
        internal float InverseMass { get { return bodyType == RigidbodyType2D.Dynamic && mass > 0f ? 1f / mass : 0f; } }

        internal Vector2 PointVelocity(Vector2 point)
        {
            Vector2 r = point - position;
            float w = angularVelocity * Mathf.Deg2Rad;
            return velocity + new Vector2(-w * r.y, w * r.x);
        }

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic) velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
        }

        internal void Move(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) return;
            position += velocity * dt;
            if (!freezeRotation && angularVelocity != 0f) rotation += angularVelocity * dt;
        }
    }

    // Holds its anchor (local to its own body) on connectedAnchor (local to connectedBody, or a world point without one).
    // As with Unity's enableCollision default, the two joined bodies do not collide.
    public class HingeJoint2D : Behaviour
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public Rigidbody2D connectedBody;

        public HingeJoint2D() { Physics2D.joints.Add(this); }

        internal Rigidbody2D Body { get { return GetComponent<Rigidbody2D>(); } }
        internal bool Active
        {
            get
            {
                var body = Body;
                return enabled && !destroyed && gameObject.activeInHierarchy && body != null && body.InWorld && (connectedBody == null || connectedBody.InWorld);
            }
        }

        // Velocity: the two bodies' anchors move alike (mass-weighted). Position: the anchors meet.
        internal void Solve(bool positions)
        {
            Rigidbody2D a = Body, b = connectedBody;
            float ia = a.InverseMass, ib = b != null ? b.InverseMass : 0f, sum = ia + ib;
            if (sum == 0f) return;
            if (positions)
            {
                Vector2 error = (Vector2)(b != null ? b.transform.TransformPoint(connectedAnchor) : (Vector3)connectedAnchor) - (Vector2)a.transform.TransformPoint(anchor);
                a.position += error * (ia / sum);
                if (b != null) b.position -= error * (ib / sum);
            }
            else
            {
                Vector2 dv = (b != null ? b.velocity : Vector2.zero) - a.velocity;
                a.velocity += dv * (ia / sum);
                if (b != null) b.velocity -= dv * (ib / sum);
            }
        }
    }
}
