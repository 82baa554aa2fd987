/*
 * Template shape that adds nothing to the common text label and hot-spot markers.
 */
using UnityEngine;

public class TemplateShape : TemplateCommonShape
{
}
