using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NUtilities
{
    /// <summary>
    /// Various utility methods for use throughout any project.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The casts avoid integer division. A 2048x1536 screen gives about 1.333.
        /// </summary>
        public static float AspectRatio
        {
            get { return (float)Screen.width / (float)Screen.height; }
        }
        /// <summary>
        /// Seconds since the Unix epoch in UTC, truncated to a whole int.
        /// </summary>
        public static int UnixTime
        {
            get { return (int)(System.DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }
        }

        static Texture2D staticRectTexture;
        static GUIStyle staticRectStyle;//some thing we can use to render UI elements not through the NGUI pathway
        /// <summary>
        /// While this is true, every logging call returns at once except Log(ELogTag, ...), which
        /// checks only activeLogTags.
        /// </summary>
        static bool isDisabled = true;

        /// <summary>
        /// Tags that may log, each with the lowest priority it lets through. While this is empty,
        /// no tag-filtered message prints.
        /// </summary>
        static TagPriority[] activeLogTags = new TagPriority[]
        {
        };

        /// <summary>
        /// Priorities are compared as enum values, so the declared order of ELogPriority members
        /// decides what passes.
        /// </summary>
        private struct TagPriority
        {
            public ELogTag Tag;
            public ELogPriority Priority;
        }

        /// <summary>
        /// use the Fisher-Yates Shuffle to randomly rearrange the given list of
        /// T objects.
        /// </summary>
        /// <typeparam name="T">The type of objects in the array</typeparam>
        /// <param name="arr">the array to shuffle in-place</param>
        public static void ShuffleArray<T>(T[] arr)
        {
            // Each pass swaps position i with a random index in [i, Length). The int Random.Range
            // excludes its upper bound and includes i, so an element may stay where it is. An
            // empty array does nothing.
            for (int i = 0; i < arr.Length; i++)
            {
                T temp = arr[i];
                int r = UnityEngine.Random.Range(i, arr.Length);
                arr[i] = arr[r];
                arr[r] = temp;
            }
        }

        /// <summary>
        /// This function behaves exactly like Debug.Log but is can be toggled on and off.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Log(string format, params object[] args)
        {
            if(isDisabled)
            {
                return;
            }
            Debug.Log(string.Format(format, args));
        }

        public static void Log(ELogTag logTag, string format, params object[] args)
        {
            // check to see if we want to even enable logging for the given tag.

            bool enable = false;
            // Only the tag is checked here. Priority and isDisabled are ignored, so any entry with
            // this tag is enough.
            foreach (TagPriority tp in activeLogTags)
            {
                if (tp.Tag == logTag)
                {
                    enable = true;
                    break;
                }
            }
            if (!enable)
            {
                return;
            }
            Debug.Log(string.Format(format, args));
        }

        public static void Log(ELogTag logTag, ELogPriority priority, string format, params object[] args)
        {
            if(isDisabled)
            {
                return;
            }
            // check to see if we want to even enable logging for the given tag.
            bool enable = false;
            foreach (TagPriority tp in activeLogTags)
            {
                // The entry's minimum priority must not exceed the message priority. An entry with
                // WARN passes WARN and ERROR if ERROR is declared after WARN.
                if (tp.Tag == logTag && tp.Priority <= priority)
                {
                    enable = true;
                    break;
                }
            }
            if (!enable)
            {
                return;
            }
            Debug.Log(string.Format(format, args));
        }

        public static void LogDetail(ELogTag logTag, string format, params object[] args)
        {
            if (isDisabled)
            {
                return;
            }
            Log(logTag, ELogPriority.DETAIL, format, args);
        }

        public static void LogDebug(ELogTag logTag, string format, params object[] args)
        {
            if (isDisabled)
            {
                return;
            }
            Log(logTag, ELogPriority.DEBUG, format, args);
        }

        public static void LogWarn(ELogTag logTag, string format, params object[] args)
        {
            if (isDisabled)
            {
                return;
            }
            Log(logTag, ELogPriority.WARN, format, args);
        }

        public static void LogError(ELogTag logTag, string format, params object[] args)
        {
            // There is no isDisabled check here, but the overload it calls has one, so errors are
            // suppressed too while logging is disabled.
            Log(logTag, ELogPriority.ERROR, format, args);
        }

        /// <summary>
        /// Extension method that returns a new array with the index of the
        /// given object removed.
        /// </summary>
        /// <typeparam name="T">The type of the object contained in the array.</typeparam>
        /// <param name="source">The original array that will be modified. THIS ARRAY WILL NOT BE CHANGED</param>
        /// <param name="index">The index to remove from source to put into the returned array</param>
        /// <returns>A copy of the source array without the contents at the given index</returns>
        public static T[] RemoveAt<T>(this T[] source, int index)
        {
            // The result is one shorter than source, and index must be in [0, Length). With an
            // empty source, the negative array size throws. Removing index 1 from {a,b,c,d} gives
            // {a,c,d}.
            T[] dest = new T[source.Length - 1];
            // When index is 0 there is no prefix to copy.
            if(index > 0)
            {
                Array.Copy(source, 0, dest, 0, index);
            }

            // When the last element is removed there is no suffix to copy.
            if(index < source.Length - 1)
            {
                Array.Copy(source, index + 1, dest, index, source.Length - index - 1);
            }

            return dest;
        }

        /// <summary>
        /// Picks the given amount of elements at random from source (each element at most once)
        /// and writes them into destination starting at insertionIndex.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the arrays</typeparam>
        /// <param name="source">The array to pick from. THIS ARRAY WILL NOT BE CHANGED</param>
        /// <param name="destination">The array the picked elements are written to</param>
        /// <param name="amount">The number of elements to pick</param>
        /// <param name="insertionIndex">The index in destination of the first picked element</param>
        public static void PickRandomlyFrom<T>(T[] source, T[] destination, int amount, int insertionIndex = 0)
        {
            // This works on a copy so source stays untouched. Each pick is cut from the copy, so
            // no position is chosen twice, but equal values at different positions can both be
            // picked. amount must not exceed source.Length, and destination needs room for amount
            // elements from insertionIndex.
            T[] remaining = new T[source.Length];
            Array.Copy(source, remaining, source.Length);
            for (int i = 0; i < amount; i++)
            {
                // The int overload excludes its upper bound, so r is always a valid index while
                // remaining is non-empty.
                int r = UnityEngine.Random.Range(0, remaining.Length);
                destination[insertionIndex + i] = remaining[r];
                remaining = remaining.RemoveAt(r);
            }
        }

        /// <summary>
        /// Randomly modifies the amount of elements set in modifiedArr by removing
        /// the common elements from checkArr in a way that is completely arbitrary.
        /// Useful for scaling an array of elements down by removing common elements
        /// from modifiedArr.
        /// </summary>
        /// <typeparam name="T">The type of element in each given array. All children of T must implement the IEquatable interface.</typeparam>
        /// <param name="modifiedArr">The array whose contents are being modified.</param>
        /// <param name="checkArr">The array that contains the references that will be evaluated
        /// against the contents of modifiedArr</param>
        public static T[] RemoveCommonElements<T>(this T[] modifiedArr, T[] checkArr) where T : IEquatable<T>
        {
            // Each element of checkArr removes at most one matching element, the first one found.
            // {1,2,2,3} with {2,3} gives {1,2}. A match returns a new array and leaves the
            // caller's array as it was. With no match, the same array is returned. A null element
            // in modifiedArr throws on Equals.
            for(int i = 0; i < checkArr.Length; i++)
            {
                for(int j = 0; j < modifiedArr.Length; j++)
                {
                    if(modifiedArr[j].Equals(checkArr[i]))
                    {
                        modifiedArr = modifiedArr.RemoveAt(j);
                        break;
                    }
                }
            }
            return modifiedArr;
        }

        /// <summary>
        /// Gets the local bounds of the given NGUI sprite, taking its pivot and scale into account.
        /// </summary>
        /// <param name="sprite">The sprite whose bounds will be calculated</param>
        /// <returns>The rectangle covered by the sprite</returns>
        public static Rect GetNguiSpriteBounds(UISprite sprite)
        {
            // Size is width and height times local scale. Only local position and scale are used,
            // so the rect is in the parent's space and ignores parent transforms.
            UIWidget widget = sprite.GetComponent<UIWidget>();
            Transform widgetTransform = widget.cachedTransform;
            Vector3 scale = widgetTransform.localScale;
            Vector3 position = widgetTransform.localPosition;
            Vector2 size = new Vector2(widget.width, widget.height);
            Vector3 offset = widget.pivotOffset;
            offset.y -= 1f;
            offset.x *= size.x * scale.x;
            offset.y *= size.y * scale.y;
            return new Rect(position.x + offset.x, position.y + offset.y, size.x * scale.x, size.y * scale.y);
        }

        /// <summary>
        /// Sets the alpha of the given sprite's color.
        /// </summary>
        /// <param name="alphaSprite">The sprite to change</param>
        /// <param name="alpha">The new alpha value</param>
        public static void SetAlpha(UISprite alphaSprite, float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back. Assigning to
            // alphaSprite.color.a directly would not compile.
            Color color = alphaSprite.color;
            color.a = alpha;
            alphaSprite.color = color;
        }

        /// <summary>
        /// Coroutine that fades the given sprite in from transparent up to alphaTarget.
        /// </summary>
        /// <param name="fadeSprite">The sprite to fade in</param>
        /// <param name="speed">The alpha gained per second</param>
        /// <param name="alphaTarget">The alpha value to end at</param>
        public static IEnumerator FadeIn(UISprite fadeSprite, float speed = 2.5f, float alphaTarget = 1)
        {
            // This starts from fully transparent whatever the current alpha is. Alpha rises by
            // speed times deltaTime each frame, so a speed of 2.5 reaches 1 in about 0.4 s. speed
            // must be positive or the loop never ends.
            float alpha = 0f;
            while (alpha <= alphaTarget)
            {
                SetAlpha(fadeSprite, alpha);
                alpha += Time.deltaTime * speed;
                yield return null;
            }
            // The last step can overshoot, so the alpha is snapped to exactly alphaTarget.
            SetAlpha(fadeSprite, alphaTarget);
        }

        /// <summary>
        /// Coroutine that fades the given sprite out from its current alpha to transparent.
        /// </summary>
        /// <param name="fadeSprite">The sprite to fade out</param>
        /// <param name="speed">The alpha lost per second</param>
        public static IEnumerator FadeOut(UISprite fadeSprite, float speed = 1.5f)
        {
            // This starts from the sprite's current alpha. At speed 1.5, alpha 1 reaches 0 in
            // about 0.67 s. The last step can go below 0, so the final call sets exactly 0. speed
            // must be positive.
            float alpha = fadeSprite.color.a;
            while (alpha > 0f)
            {
                SetAlpha(fadeSprite, alpha);
                alpha -= Time.deltaTime * speed;
                yield return null;
            }
            SetAlpha(fadeSprite, 0f);
        }

        /// <summary>
        /// draw a graphical quad. NOT an NGUI quad. This is just for debugging!
        /// </summary>
        /// <param name="position"></param>
        /// <param name="color"></param>
        public static void DrawQuad(Rect position, Color color)
        {
            // One 1x1 texture and one style are created lazily and reused. Each call recolours the
            // single pixel and uploads it with Apply. GUI.Box draws only when called from OnGUI.
            if (staticRectTexture == null)
            {
                staticRectTexture = new Texture2D(1, 1);
            }

            if (staticRectStyle == null)
            {
                staticRectStyle = new GUIStyle();
            }

            staticRectTexture.SetPixel(0, 0, color);
            staticRectTexture.Apply();

            staticRectStyle.normal.background = staticRectTexture;

            GUI.Box(position, GUIContent.none, staticRectStyle);
        } 

        /// <summary>
        /// Assertion to be used for debugging, similar to c's assert macro
        /// </summary>
        /// <param name="condition">If false, the message will be logged and an exception thrown. If true, nothing will happen</param>
        /// <param name="message">An optional message. Defaults to string.Empty</param>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Assert(bool condition, string message = "")
        {
            if (condition == false)
            {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Clamp the given value between the given min and max values,
        /// returning min if value is less than min, returning max if value is
        /// greater than max, and returning value otherwise.
        /// </summary>
        /// <param name="value">The value that will be checked for boundaries</param>
        /// <param name="min">The minimum possible value for value</param>
        /// <param name="max">The maximum possible value for value</param>
        /// <returns>The (potentially) modified value of value</returns>
        public static float Clamp(float value, float min, float max)
        {
            // If min is greater than max, this returns min.
            return Mathf.Max(Mathf.Min(value, max), min);
        }

        /// <summary>
        /// Clamp the given value between the given min and max values,
        /// returning min if value is less than min, returning max if value is
        /// greater than max, and returning value otherwise.
        /// </summary>
        /// <param name="value">The value that will be checked for boundaries</param>
        /// <param name="min">The minimum possible value for value</param>
        /// <param name="max">The maximum possible value for value</param>
        /// <returns>The (potentially) modified value of value</returns>
        public static int Clamp(int value, int min, int max)
        {
            // If min is greater than max, this returns min.
            return Math.Max(Math.Min(value, max), min);
        }

        /// <summary>
        /// returns the assets current position in local space corresponding to the position
        /// of the mouse cursor by casting a ray from camera to the position of the mouse.
        /// </summary>
        /// <param name="transform">The transform whose mouse position will be retrieved</param>
        /// <param name="camera">The camera that the assets is being seen through</param>
        /// <returns>The position of the given transform in terms of the mouse's current location</returns>
        public static Vector3 GetMousePositionOnTransform(Transform transform, Camera camera = null)
        {
            // When no camera is passed, the first Camera under the parent is tried, then NGUI's
            // current camera. If neither exists, zero is returned. transform.parent must exist
            // when camera is null.
            if (camera == null)
            {
                camera = transform.parent.gameObject.GetComponentInChildren<Camera>();
            }
            if (camera == null)
            {
                camera = UICamera.currentCamera;
            }
            if (camera == null || camera.transform == null)
            {
                return Vector3.zero;
            }

            Vector3 mousePos = Input.mousePosition;
            // calculate the depth in the correct space
            float zPos = transform.localPosition.z;
            // Local z values are summed up the hierarchy until the camera's parent is reached.
            // This gives depth in that parent's space. If the camera's parent is not an ancestor,
            // the loop climbs to the root.
            for (Transform t = transform.parent; t != camera.transform.parent && t != null; t = t.parent)
            {
                zPos += t.localPosition.z;
            }
            // account for z-position of camera
            zPos -= camera.transform.localPosition.z;
            // Multiplying by lossyScale.z turns the summed local depth into a world distance.
            mousePos.z = zPos * transform.lossyScale.z;

            return transform.InverseTransformPoint(camera.ScreenToWorldPoint(mousePos));
        }

        /// <summary>
        /// returns the given angle converted to the -180 to 180 range, with positive angles being counter-clockwise
        /// and negative angles being clockwise
        /// </summary>
        /// <param name="angle">the angle to normalize</param>
        /// <returns>The normalized angle</returns>
        public static float NormalizeAngle(float angle)
        {
            // The loops handle any finite magnitude: 540 becomes 180 and -190 becomes 170. Exactly
            // 180 and -180 are kept. An infinite angle never leaves the loop.
            while (angle > 180)
            {
                angle -= 360;
            }
            while (angle < -180)
            {
                angle += 360;
            }
            return angle;
        }

        /// <summary>
        /// Swaps the values in value1 and value2 with each other.
        /// value1 will be equal to the value of value2 and value2 will begin equal to the value of value1.
        /// </summary>
        /// <typeparam name="T">The type of value1 and value2</typeparam>
        /// <param name="value1">The first value involved in the swap operation</param>
        /// <param name="value2">The second value involved in the swap operation</param>
        public static void Swap<T>(ref T value1, ref T value2)
        {
            T temp = value1;
            value1 = value2;
            value2 = temp;
        }

        /// <summary>
        /// Calculates the shortest distance between two angles (as long as the angles
        /// are perfectly normalized and have no algebraic signs)
        /// </summary>
        /// <param name="angle1">The first angle to use in the calculation</param>
        /// <param name="angle2">The second angle to use in the calculation</param>
        /// <returns>The shortest distance in degrees between the two angle values</returns>
        public static float AngleDistance(float angle1, float angle2)
        {
            // take the absolute value of the difference between the two angles (smallest will always be positive
            // due to using abs)
            float dist = Mathf.Abs(angle1 - angle2);
            // Steps of 360 are taken off while the difference stays positive, keeping the smallest
            // absolute result. For 10 and 350, 340 becomes -20, giving 20. Large differences take
            // many iterations.
            float resultDistance = dist;

            while (dist > 0)
            {
                dist -= 360;
                float abs = Mathf.Abs(dist);
                if (abs < resultDistance)
                {
                    resultDistance = abs;
                }
            }
            return resultDistance;
        }

        /// <summary>
        /// Clamps the given angle within a given range of acceptable values.
        /// </summary>
        /// <param name="angle">The angle to constrain</param>
        /// <param name="minAngle">The minimum acceptable angle value of the angle value</param>
        /// <param name="maxAngle">The maximum acceptable angle value of the angle value</param>
        /// <returns>The constrained angle value</returns>
        public static float ClampAngle(float angle, float minAngle, float maxAngle)
        {
            // max is moved above min so the range runs counter-clockwise from min. For min 350 and
            // max 10, max becomes 370 and the midpoint is 360.
            while (maxAngle < minAngle)
            {
                maxAngle += 360;
            }


            float midAngle = (minAngle + maxAngle) / 2;
            float angleThreshold = maxAngle - midAngle;

            float angleDist = AngleDistance(angle, midAngle);

            // Angles within half the range width of the midpoint come back unchanged. With min 350
            // and max 370, an angle of 5 is returned as 5. An angle of 30 returns 370, not 10, so
            // the result may lie above 360.
            if (angleDist <= angleThreshold)
            {
                return angle;
            }
            else if (AngleDistance(angle, minAngle) < AngleDistance(angle, maxAngle))
            {
                return minAngle;
            }
            else
            {
                return maxAngle;
            }
        }
        

        /// <summary>
        /// Gets the position of an object given a starting position, a starting velocity and an acceleration IN WORLD UNITS
        /// </summary>
        /// <param name="initialPosition">The initial position of the given object in world units</param>
        /// <param name="initialVelocity">The initial velocity of the given object in terms of world units per second</param>
        /// <param name="acceleration">The acceleration of the object, with each axis signifying the given acceleration over seconds</param>
        /// <param name="time">The time after the object has begun to travel</param>
        /// <returns>The position of the object at time time</returns>
        public static Vector3 GetTrajectoryPosition(Vector3 initialPosition, Vector3 initialVelocity, Vector3 acceleration, float time)
        {
            // p0 + v·t + a·t²/2. With v=(10,0,0), a=(0,-10,0) and t=2, the offset is (20,-20,0).
            return initialPosition + (initialVelocity * time) + (acceleration * (float)Math.Pow(time, 2) / 2);
        }

        /// <summary>
        /// Returns a list of times in which the target point will be achieved at x
        /// </summary>
        /// <param name="initialX">The starting x position of the object</param>
        /// <param name="initialXVel">The initial x velocity of the object</param>
        /// <param name="xAccel">The rate of acceleration in the x direction</param>
        /// <param name="x">The x position we want to know when we get to</param>
        /// <param name="defaultTime">if the solution is entirely reliant on time, then this should be returned</param>
        /// <returns></returns>
        public static float[] GetTrajectoryTimesAtX(float initialX, float initialXVel, float xAccel, float x, float defaultTime = 0)
        {
            // This solves x0 + v·t + a·t²/2 = x for t on one axis. The Y and Z helpers pass their
            // own axis through this too.
            float dx = x - initialX;
            if (xAccel == 0)
            {
                // we are in uniform linear motion
                if (initialXVel == 0)
                {
                    // we are not in motion, so the only way this should be true is if we are at x already
                    if (initialX == x)
                    {
                        // A stationary object already at x has no single time, so defaultTime
                        // stands in.
                        return new float[] { defaultTime };
                    }
                    else
                    {
                        return new float[0];
                    }
                }
                else
                {
                    return new float[] { dx / initialXVel };
                }
            }

            // The quadratic formula, t = (-v ± sqrt(v² + 2·a·dx)) / a. With v=0, a=2 and dx=4, the
            // times are -2 and 2. Both roots are returned, including negative or past ones, and a
            // zero discriminant gives the same root twice.
            float time = -initialXVel / xAccel;
            float discriminant = (Mathf.Pow(initialXVel, 2) + 2 * xAccel * dx);
            if(discriminant < 0)
            {
                // no real roots, so the shot misses
                return new float[0];
            }
            float timePart2 = Mathf.Sqrt(discriminant) / xAccel;
            return new float[]{ time - timePart2, time + timePart2 };
        }

        /// <summary>
        /// Returns a positional solution of the parabola at every point
        /// that x occurs. Useful for determining where to check for collisions with
        /// vertical barriers.
        /// </summary>
        /// <param name="initialPosition">The initial position of the object</param>
        /// <param name="initialVelocity">The initial velocity of the object</param>
        /// <param name="acceleration">The acceleration on that object</param>
        /// <param name="x">The x position to check</param>
        /// <param name="initialTime">a time modifier that you want to come into play</param>
        /// <returns></returns>
        public static Vector3[] GetTrajectoryPositionsAtX(Vector3 initialPosition, Vector3 initialVelocity, Vector3 acceleration, float x, float initialTime = 0)
        {
            // initialTime is used only as the stationary default. Roots are measured from launch,
            // and positions come back for every root, including negative times.
            float[] times = GetTrajectoryTimesAtX(initialPosition.x, initialVelocity.x, acceleration.x, x, initialTime);
            Vector3[] solutions = new Vector3[times.Length];
            for (int i = 0; i < times.Length; i++)
            {
                solutions[i] = GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, times[i]);
            }
            return solutions;
        }

        public static Vector3[] GetTrajectoryPositionsAtY(Vector3 initialPosition, Vector3 initialVelocity, Vector3 acceleration, float y, float initialTime = 0)
        {
            float[] times = GetTrajectoryTimesAtX(initialPosition.y, initialVelocity.y, acceleration.y, y, initialTime);
            Vector3[] solutions = new Vector3[times.Length];
            for (int i = 0; i < times.Length; i++)
            {
                solutions[i] = GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, times[i]);
            }
            return solutions;
        }

        public static Vector3[] GetTrajectoryPositionsAtZ(Vector3 initialPosition, Vector3 initialVelocity, Vector3 acceleration, float z, float initialTime = 0)
        {
            float[] times = GetTrajectoryTimesAtX(initialPosition.z, initialVelocity.z, acceleration.z, z, initialTime);
            Vector3[] solutions = new Vector3[times.Length];
            for (int i = 0; i < times.Length; i++)
            {
                solutions[i] = GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, times[i]);
            }
            return solutions;
        }

        /// <summary>
        /// projects the path of a parabola onto a rectangle looking for collisions
        /// and returns the time of the first collision it gets or -1 if there was no collision
        /// </summary>
        /// <param name="initialPosition">The initial position of the parabola/object</param>
        /// <param name="initialVelocity">The initial velocity of the parabola</param>
        /// <param name="acceleration">The acceleration of the parabola acting on the object</param>
        /// <param name="top">the y position of the top edge</param>
        /// <param name="left">the x position of the left edge</param>
        /// <param name="bottom">the y position of the bottom edge</param>
        /// <param name="right">the x position of the right edge</param>
        /// <param name="initialTime">The time to start calculations</param>
        /// <returns>the time that the parabola and the rectangle meet (first point) or -1 if they don't</returns>
        public static float TrajectoryRectangleCollision(Vector3 initialPosition, Vector3 initialVelocity, Vector3 acceleration, float top, float left, float bottom, float right, float initialTime = 0)
        {
            // -1 means no hit. Edges are tried in the order top, left, bottom, right, keeping the
            // earliest hit at or after initialTime. A hit must fall strictly between the other
            // edges, so an exact corner does not count. top must be above bottom and right must be
            // right of left.
            float collisionTime = -1;

            float[] times;
            float time;

            // check the top edge
            times = GetTrajectoryTimesAtX(initialPosition.y, initialVelocity.y, acceleration.y, top, initialTime);
            foreach(float t in times)
            {
                // -1 doubles as the marker for no collision found yet. Any time later than the
                // best so far is skipped.
                if((collisionTime == -1 || t < collisionTime) && t >= initialTime)
                {
                    Vector3 point = GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, t);
                    if (point.x > left && point.x < right)
                    {
                        collisionTime = t;
                    }
                }
            }
            times = null;

            times = GetTrajectoryTimesAtX(initialPosition.x, initialVelocity.x, acceleration.x, left, initialTime);
            foreach(float t in times)
            {
                if((collisionTime == -1 || t < collisionTime) && t >= initialTime)
                {
                    Vector3 point = GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, t);
                    if(point.y > bottom && point.y < top)
                    {
                        collisionTime = t;
                    }
                }
            }
            times = null;

            times = GetTrajectoryTimesAtX(initialPosition.y, initialVelocity.y, acceleration.y, bottom, initialTime);
            foreach(float t in times)
            {
                if((collisionTime == -1 || t < collisionTime) && t >= initialTime)
                {
                    Vector3 point = GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, t);
                    if(point.x > left && point.x < right)
                    {
                        collisionTime = t;
                    }
                }
            }
            times = null;

            times = GetTrajectoryTimesAtX(initialPosition.x, initialVelocity.x, acceleration.x, right, initialTime);
            foreach(float t in times)
            {
                if((collisionTime == -1 || t < collisionTime) && t >= initialTime)
                {
                    Vector3 point = GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, t);
                    if(point.y > bottom && point.y < top)
                    {
                        collisionTime = t;
                    }
                }
            }
            times = null;

            return collisionTime;

        }

        public static Vector3 GetTrajectoryVelocity(Vector3 initialVelocity, Vector3 acceleration, float time)
        {
            return initialVelocity + (acceleration * time);
        }

        /// <summary>
        /// Converts a given number within one range, proportionate to that range, to another, proportionate range.
        /// For example, if source range is 0 to 10 and we have the number 5, if the destination range is 0 to 100
        /// it will return 50, but if the destination is 0 to 1000 it will return 500
        /// </summary>
        /// <param name="number">The given number in terms of the starting range provided</param>
        /// <param name="sourceMin">the minimum value of the given range</param>
        /// <param name="sourceMax">the maximum value of the given range</param>
        /// <param name="destinationMin">the minimum value of the range to be converted to</param>
        /// <param name="destinationMax">the maximum value of the range to be converted to</param>
        /// <returns>the result of converting the number between the two ranges</returns>
        public static float ConvertNumberRange(float number, float sourceMin, float sourceMax, float destinationMin, float destinationMax)
        {
            // The map is linear and not clamped, so inputs outside the source range map outside
            // the destination range. sourceMax may be below sourceMin to reverse direction: 25 on
            // 50..0 mapped to 1..2 gives 1.5. Equal source bounds divide by zero.
            return (number - sourceMin) * (destinationMax - destinationMin) / (sourceMax - sourceMin) + (destinationMin);
        }


        /// <summary>
        /// Converts a given position in space in terms of the target transform to a new vector in terms of source.
        /// </summary>
        /// <param name="pos">The world point of the object to convert</param>
        /// <param name="source">The transform of the source conversion point</param>
        /// <param name="target">The transform of the term that will be converted to</param>
        /// <returns>the new transformed position</returns>
        public static Vector3 ConvertTransformSpace(Vector3 pos, Transform source, Transform target)
        {
            // pos is taken in source's local space and the result is in target's local space.
            return target.InverseTransformPoint(source.TransformPoint(pos));
        }

        /// <summary>
        /// Gets the new vector from the given angle and magnitude
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="mag"></param>
        /// <returns></returns>
        public static Vector3 AngleMagnitudeToVector(float angle, float mag)
        {
            // Rotates the +x axis by angle degrees about z. 90 gives (0, mag, 0).
            Vector3 dir = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.right;
            return dir * mag;
        }
    }

}
