// Stand-in for Unity's 2D physics (Rigidbody2D, colliders, joints, Physics2D queries) and UnityEngine.Networking.UnityWebRequest.
// This step: the components keep the state the code sets; Physics2D.Simulate moves nothing and the queries find nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool simulated = true;
        public bool freezeRotation;
        // Forces added since the last simulation step (AddForce); the simulation consumes them.
        public Vector2 totalForce;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        // With no simulation step in between, the body's pose is its transform's pose.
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

        // The centre of mass is taken at the body's origin (no mass distribution from the colliders yet).
        public Vector2 worldCenterOfMass { get { return position; } }

        public void AddForce(Vector2 force) { totalForce += force; }
        public void SetRotation(float angle) { rotation = angle; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // The body this collider belongs to: on its own object or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
                return null;
            }
        }

        // World axis-aligned bounds of the shape (offset, size and the transform's position, rotation and scale).
        public Bounds bounds { get { return ShapeBounds(); } }

        internal virtual Bounds ShapeBounds() { return BoxBounds(Vector2.zero); }

        internal Bounds BoxBounds(Vector2 size)
        {
            Transform t = transform;
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            Vector3 a = t.TransformPoint(new Vector3(offset.x - hx, offset.y - hy, 0f));
            Vector3 b = t.TransformPoint(new Vector3(offset.x + hx, offset.y - hy, 0f));
            Vector3 c = t.TransformPoint(new Vector3(offset.x + hx, offset.y + hy, 0f));
            Vector3 d = t.TransformPoint(new Vector3(offset.x - hx, offset.y + hy, 0f));
            float minX = Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), maxX = Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x));
            float minY = Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y)), maxY = Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y));
            return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, t.position.z), new Vector3(maxX - minX, maxY - minY, 0f));
        }

        // No overlaps are found in this step.
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results) { return 0; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        internal override Bounds ShapeBounds() { return BoxBounds(size); }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        internal override Bounds ShapeBounds() { return BoxBounds(size); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Bounds ShapeBounds()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Bounds(t.TransformPoint(new Vector3(offset.x, offset.y, 0f)), new Vector3(2f * r, 2f * r, 0f));
        }
    }

    public class HingeJoint2D : Behaviour
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public Rigidbody2D connectedBody;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        static readonly ContactPoint2D[] noContacts = new ContactPoint2D[0];
        // collider/rigidbody: the incoming (other) object's; otherCollider/otherRigidbody: the receiving object's.
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; } = noContacts;
        public int contactCount { get { return contacts.Length; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public int GetContacts(ContactPoint2D[] results)
        {
            int n = Math.Min(results.Length, contacts.Length);
            Array.Copy(contacts, results, n);
            return n;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public int layerMask;
        public void SetLayerMask(int mask) { layerMask = mask; useLayerMask = true; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool autoSimulation = true;

        // Pairs by reference (destroyed colliders all compare equal to null, so Unity equality would mix them up).
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
            public int GetHashCode((Collider2D, Collider2D) p)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item1) * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item2);
            }
        }
        static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>(new PairComparer());

        // No simulation in this step: nothing moves, nothing collides; false = no step was simulated.
        public static bool Simulate(float step) { return false; }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
            else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
        }
        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) { return ignoredPairs.Contains((collider1, collider2)); }

        // Queries: no hits in this step.
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return new Collider2D[0]; }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return 0; }
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results,
            float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return 0; }
        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers) { return 0; }
    }
}

namespace UnityEngine.Networking
{
    using System.Net.Http;
    using System.Threading;

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    // A coroutine yielding it waits until the request finished.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    // A real HTTP request through HttpClient, run on a background task; the game polls isDone.
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();

        public string url;
        public string method;
        public int timeout; // seconds, 0 = none
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        volatile bool done;
        public bool isDone { get { return done; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            System.Threading.Tasks.Task.Run(Run);
            return operation;
        }

        async System.Threading.Tasks.Task Run()
        {
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                using (var response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                    if (downloadHandler != null) downloadHandler.data = body;
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; }
                    else result = Result.Success;
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = cancel.IsCancellationRequested ? "Request aborted or timed out" : e.Message;
            }
            done = true;
        }

        public void Dispose() { cancel.Cancel(); }
    }
}
