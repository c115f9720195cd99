// Stand-in for Unity's 2D physics (UnityEngine): bodies under gravity, boxes centred on their
// objects, contact messages, layers and rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct LayerMask
    {
        private static List<string> names = new List<string> { "Default" };
        private int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        //A layer gets its number the first time its name is used, as if the project's settings named it
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Sum(name => 1 << NameToLayer(name));
    }

    public static class Physics2D
    {
        private const float gravity = -9.81f;
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        //The nearest box on the mask that the ray meets within the distance
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            direction = direction.normalized;
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                float enter = 0, exit = distance;
                Vector2 center = box.transform.position;
                if ((layerMask & 1 << box.gameObject.layer) != 0
                    && Slab(origin.x - center.x, direction.x, box.size.x / 2, ref enter, ref exit)
                    && Slab(origin.y - center.y, direction.y, box.size.y / 2, ref enter, ref exit))
                {
                    hit.collider = box;
                    distance = enter;
                }
            }
            return hit;
        }

        //Narrows [enter, exit] to the part of the ray within the box's extent along one axis
        private static bool Slab(float origin, float direction, float half, ref float enter, ref float exit)
        {
            if (direction == 0)
            {
                return MathF.Abs(origin) <= half;
            }
            float near = (-half - origin) / direction, far = (half - origin) / direction;
            enter = MathF.Max(enter, MathF.Min(near, far));
            exit = MathF.Min(exit, MathF.Max(near, far));
            return enter <= exit;
        }

        //One step: bodies fall and move, boxes without a body stop solid ones, and pairs of boxes
        //that begin to touch are told so
        internal static void Simulate()
        {
            BoxCollider2D[] boxes = Object.FindObjectsOfType<BoxCollider2D>();
            BoxCollider2D[] walls = boxes.Where(w => !w.isTrigger && w.GetComponent<Rigidbody2D>() == null).ToArray();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.velocity.y += gravity * body.gravityScale * Time.fixedDeltaTime;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
                foreach (BoxCollider2D box in body.gameObject.components.OfType<BoxCollider2D>().Where(b => !b.isTrigger))
                {
                    foreach (BoxCollider2D wall in walls)
                    {
                        Vector2 depth = Depth(box, wall);
                        if (depth.x > 0 && depth.y > 0)
                        {
                            //Back the way it came
                            Vector2 normal = Normal(box, wall);
                            normal = Vector2.Dot(body.velocity, normal) > 0 ? normal * -1 : normal;
                            body.transform.position += normal * MathF.Min(depth.x, depth.y);
                            body.velocity -= normal * MathF.Min(Vector2.Dot(body.velocity, normal), 0);
                        }
                    }
                }
            }
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    Vector2 depth = Depth(a, b);
                    if (a.gameObject != b.gameObject && depth.x > -.001f && depth.y > -.001f
                        && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null)
                        && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            }
            touching = now;
        }

        private static void Enter(BoxCollider2D receiver, BoxCollider2D other)
        {
            if (receiver.isTrigger || other.isTrigger)
            {
                receiver.gameObject.SendMessage("OnTriggerEnter2D", other);
            }
            else
            {
                ContactPoint2D contact = new ContactPoint2D { normal = Normal(receiver, other) };
                receiver.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject, contacts = new[] { contact } });
            }
        }

        //How far two boxes reach into each other along x and y; negative where they are apart
        private static Vector2 Depth(BoxCollider2D a, BoxCollider2D b)
        {
            Vector2 d = a.transform.position - b.transform.position;
            return new Vector2((a.size.x + b.size.x) / 2 - MathF.Abs(d.x), (a.size.y + b.size.y) / 2 - MathF.Abs(d.y));
        }

        //The way from b to a along the axis where they reach least into each other
        private static Vector2 Normal(BoxCollider2D a, BoxCollider2D b)
        {
            Vector2 d = a.transform.position - b.transform.position, depth = Depth(a, b);
            return depth.x < depth.y ? new Vector2(MathF.Sign(d.x), 0) : new Vector2(0, MathF.Sign(d.y));
        }
    }
}
