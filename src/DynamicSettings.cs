/*
 * Declares a class with no fields and an empty constructor, so it carries no state.
 */
using UnityEngine;

public class DynamicSettings
{
    public DynamicSettings()
    {
    }
}
