/*
 * Declares an empty PropertyAttribute that adds no data or behavior of its own.
 */
using UnityEngine;

public class PolarAttribute : PropertyAttribute {

}
