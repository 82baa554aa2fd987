using UnityEngine;

// This class holds a reusable set of sound events that an AgeAudio component can copy
public class AgeAudioTemplate : ScriptableObject {
	#region Public Properties
	//! The sound event to play when the mouse enters this control
	public string MouseEnterTag {
		get {
			return mouseEnterTag;
		}
		
		// The equality check only skips a redundant assignment. Setting a tag has no other effect.
		set {
			if (mouseEnterTag != value) {
				mouseEnterTag = value;
			}
		}
	}

	//! The sound event to play when the mouse leaves this control
	public string MouseLeaveTag {
		get {
			return mouseLeaveTag;
		}
		
		set {
			if (mouseLeaveTag != value) {
				mouseLeaveTag = value;
			}
		}
	}

	//! The sound event to play when the mouse presses the left button with the cursor over this control 
	public string MouseDownTag {
		get {
			return mouseDownTag;
		}
		
		set {
			if (mouseDownTag != value) {
				mouseDownTag = value;
			}
		}
	}

	//! The sound event to play when the mouse releases the left button with the cursor over this control
	public string MouseUpTag {
		get {
			return mouseUpTag;
		}
		
		set {
			if (mouseUpTag != value) {
				mouseUpTag = value;
			}
		}
	}

    //! The sound event to play when the control becomes visible
	public string OnVisibleTag {
		get {
			return onVisibleTag;
		}
		
		set {
			if (onVisibleTag != value) {
				onVisibleTag = value;
			}
		}
	}

	//! The sound event to play when the control becomes invisible
	public string OnInvisibleTag {
		get {
			return onInvisibleTag;
		}
		
		set {
			if (onInvisibleTag != value) {
				onInvisibleTag = value;
			}
		}
	}

	#endregion

	#region Private Fields
    /// <summary>
    /// These saved values are what AgeAudio copies, all six at once. An empty entry here clears the
    /// matching tag on every component using this template.
    /// </summary>
    [SerializeField] private string mouseEnterTag;
    [SerializeField] private string mouseLeaveTag;
    [SerializeField] private string mouseDownTag;
    [SerializeField] private string mouseUpTag;
    [SerializeField] private string onVisibleTag;
    [SerializeField] private string onInvisibleTag;
	#endregion
}
