/*
 * Adds nothing of its own; all its behaviour comes from ScrollableContent.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyView : ScrollableContent
{
}
