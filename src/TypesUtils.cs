using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SupportLibrary
{
    public static class TypesUtils
    {
        public static bool IsObjectIsAList(object value)
        {
            // Strings are IEnumerable too, so a string value counts as a list here.
            return value is IEnumerable;
        }
        
        /// <summary>
        /// Fisher–Yates Shuffle at array
        /// </summary>
        public static IList<T> Shuffle<T>(this IList<T> array)
        {
            // A new Random per call is seeded from the clock, so calls made close together can
            // produce the same order.
            System.Random random = new System.Random();
            
            int n = array.Count;  
            while (n > 1) 
            {  
                // Picks from the unshuffled prefix [0, n-1], including n-1 itself, so an element
                // may stay in place; excluding it would bias the result.
                int k = random.Next(0, n);  

                (array[k], array[n - 1]) = (array[n - 1], array[k]);
                n -= 1;  
            }

            // The list is shuffled in place and the same instance is returned, so callers can
            // chain the call.
            return array;
        }
        
        /// <summary>
        /// Returns the Unity object (or its internal wrapper extended with Varwin.Wrapper) of the required type from a 
        /// dynamic value. Because of this, all methods for Unity types with "Varwin.Types" and "UnityEngine" namespaces should be called 
        /// before the return statements instead of within "{}". This is due to dynamic method calls to other namespaces, which leads to
        /// exceptions.
        /// </summary>
        /// <typeparam name="T">Unity object type (or its corresponding "Varwin.Types" type).</typeparam>
        /// <param name="value">Dynamic value to convert (e.g. an internal varwin type with the corresponding unity object within).</param>
        public static T GetComponentFromDynamic<T>(dynamic value) where T : Object
        {
            if (value == null)
            {
                return null;
            }

            // Exact type match only; a subclass of T falls through to the wrapper and GameObject
            // checks below.
            if (typeof(T) == value.GetType())
            {
                return value;
            }

            // Only a Varwin.Wrapper or a GameObject can be resolved; any other component type
            // yields null.
            dynamic gameObject = value is Varwin.Wrapper wrapper ? wrapper.GetGameObject() : value is GameObject ? value : null;
            if (gameObject is null || !gameObject)
            {
                return null;
            }

            return typeof(T) == typeof(GameObject) ? gameObject : gameObject.GetComponent<T>();
        }
    }
}
