/*
 * Declares LowLight as a DirtyLight subtype with no added members.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;

public class LowLight : DirtyLight
{
}
