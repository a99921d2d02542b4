/*
 * Drives an attached Rigidbody2D from the horizontal and vertical input axes, setting its velocity
 * on every physics step.
 */
using UnityEngine;

namespace AllIn1SpriteShader
{
    public class All1DemoUrpCamMove : MonoBehaviour
    {
        [SerializeField] private float speed = 5f;
        private Rigidbody2D rb;
        private Vector2 input = Vector3.zero;
        
        public void Start()
        {
            rb = GetComponent<Rigidbody2D>();
        }

        public void FixedUpdate()
        {
            input.x = Input.GetAxis("Horizontal");
            input.y =  Input.GetAxis("Vertical");
            // Velocity is scaled by fixedDeltaTime, so changing the physics rate also changes the
            // movement speed.
            rb.linearVelocity = input * (speed * Time.fixedDeltaTime);
        }
    }
}
