/*
 * Turns the object about its local z axis by Speed degrees every physics step; Clockwise picks the
 * sign.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour
{
		public bool Clockwise;
		public float Speed = 0.3f;
		private void FixedUpdate ()
		{
				if (Clockwise)
						transform.Rotate (new Vector3 (0, 0, Speed));
				else
						transform.Rotate (new Vector3 (0, 0, Speed * -1));
		}
}
