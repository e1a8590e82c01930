// Stand-in for the engine's physics: bodies under gravity and drag that rest on boxes, and trigger overlaps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public float drag;
        public float mass = 1;
        public bool useGravity = true;
        Vector3 force;

        public Vector3 position {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// Moves the transform at once, whereas Unity carries out MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) {
            this.position = position;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            if (mode == ForceMode.Impulse) {
                velocity += force / mass;
            } else {
                this.force += force;
            }
        }

        /// <summary>
        /// Always uses ForceMode.Force here, while Unity's AddRelativeForce also takes a mode
        /// argument.
        /// </summary>
        public void AddRelativeForce(Vector3 force) {
            AddForce(transform.rotation * force);
        }

        internal void Step(float dt) {
            if (useGravity) {
                velocity += Physics.gravity * dt;
            }
            velocity += force / mass * dt;
            force = Vector3.zero;
            velocity *= 1 / (1 + drag * dt);
            position += velocity * dt;
            Collider own = GetComponent<Collider>();
            float bottom = own == null ? position.y : own.ClosestPoint(position - 1000 * Vector3.up).y;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>()) {
                Vector3 min = box.min, max = box.max;
                if (!box.isTrigger && box.gameObject != gameObject && bottom < max.y && position.y > box.worldCenter.y
                    && position.x >= min.x && position.x <= max.x && position.z >= min.z && position.z <= max.z) {
                    position += (max.y - bottom) * Vector3.up;
                    bottom = max.y;
                    velocity.y = Math.Max(velocity.y, 0);
                }
            }
        }
    }

    public abstract class Collider : Component {
        public bool isTrigger;
        public Vector3 center;
        internal Vector3 worldCenter => transform.position + transform.rotation * center;
        public abstract Vector3 ClosestPoint(Vector3 position);
        internal abstract bool Overlaps(Collider other);
    }

    public class SphereCollider : Collider {
        public float radius = 0.5f;

        public override Vector3 ClosestPoint(Vector3 position) {
            Vector3 offset = position - worldCenter;
            return offset.magnitude <= radius ? position : worldCenter + offset.normalized * radius;
        }

        internal override bool Overlaps(Collider other) => Vector3.Distance(worldCenter, other.ClosestPoint(worldCenter)) <= radius;
    }

    // Axis-aligned.
    public class BoxCollider : Collider {
        public Vector3 size = new Vector3(1, 1, 1);
        /// <summary>
        /// These bounds ignore the transform's rotation and scale, unlike Unity's BoxCollider,
        /// which turns and scales with its object.
        /// </summary>
        internal Vector3 min => worldCenter - size / 2;
        internal Vector3 max => worldCenter + size / 2;

        public override Vector3 ClosestPoint(Vector3 p) => new Vector3(
            Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));

        internal override bool Overlaps(Collider other) => other is BoxCollider b
            ? min.x <= b.max.x && b.min.x <= max.x && min.y <= b.max.y && b.min.y <= max.y && min.z <= b.max.z && b.min.z <= max.z
            : other.Overlaps(this);
    }

    public struct LayerMask {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            Object.FindObjectsOfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0
                && Vector3.Distance(position, c.ClosestPoint(position)) <= radius).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => OverlapSphere(position, radius, layerMask).Length > 0;

        // Runs only while time runs; a trigger overlap gives OnTriggerEnter on its first step and OnTriggerStay after.
        internal static void Step() {
            if (Time.deltaTime == 0) {
                return;
            }
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) {
                body.Step(Time.deltaTime);
            }
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++) {
                for (int j = i + 1; j < colliders.Length; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    // This stub sends trigger messages with no Rigidbody on either object, and
                    // never sends OnTriggerExit or any collision message. Unity needs a Rigidbody
                    // for trigger events and sends both kinds of message.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && a.Overlaps(b)) {
                        string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                        now.Add((a, b));
                        a.gameObject.Send(message, b);
                        b.gameObject.Send(message, a);
                    }
                }
            }
            touching = now;
        }
    }
}
