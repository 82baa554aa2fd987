/*
 * On start, iTween moves the object 256 units along negative Z over 3 seconds at a linear pace,
 * then ping-pongs it back and forth.
 */
using System.Collections;
using UnityEngine;

public class VFXTester : MonoBehaviour {

  // Use this for initialization
  void Start () {
    Hashtable ht = new Hashtable();

    ht.Add("amount", -256f * Vector3.forward);
    ht.Add("time", 3f);
    ht.Add("easetype",iTween.EaseType.linear);
    ht.Add("looptype", iTween.LoopType.pingPong);

    iTween.MoveBy (this.gameObject, ht);
  }
}
