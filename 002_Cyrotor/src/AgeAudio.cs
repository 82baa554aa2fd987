using UnityEngine;

// This class represents a mapping of AgeTransform events to all of the sounds that the AgeTransform will emit as a result of that event happening
public class AgeAudio : MonoBehaviour {
	#region Constructors

    /// <summary>
    /// Shared by every control. While it is null, no control plays any sound.
    /// </summary>
    public static AgeAudioInterface AgeAudioInterface = null;

    #endregion
    #region Public Properties
	/// <summary>
	/// A new template overwrites all six tags, even with null or empty values. Setting the template
	/// to null, or to the same one again, leaves the current tags as they are.
	/// </summary>
	public AgeAudioTemplate AudioTemplate {
        get {
            return audioTemplate;
        }

		set {
            if (audioTemplate != value) {
                audioTemplate = value;
                if (audioTemplate != null) {
                    CopyTemplate(audioTemplate);
                }
            }
        }
	}

	//! The sound event to play when the mouse enters this control
	public string MouseEnterTag {
		get {
			return mouseEnterTag;
		}
		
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

    //! This control depends on the gameobject having an ageTransform component
	public AgeTransform AgeTransform {
        get {
            // In play mode this returns the component cached in Awake. In the editor Awake may not
            // have run, so it looks the component up on every call.
            return Application.isPlaying ? privateTransform : GetComponent<AgeTransform>();
        }

        private set {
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
	#region Public Methods
    
    public void MouseEnter(Vector2 cursor) {
        // A null or empty tag means no sound for this event.
        if (!string.IsNullOrEmpty(MouseEnterTag) && AgeAudioInterface != null) {
            AgeAudioInterface.PlaySound(MouseEnterTag);
        }
    }

    private void MouseLeave(Vector2 cursor) {
        if (!string.IsNullOrEmpty(MouseLeaveTag) && AgeAudioInterface != null) {
            AgeAudioInterface.PlaySound(MouseLeaveTag);
        }
    }

    private void MouseUp(Vector2 offset) {
        if (!string.IsNullOrEmpty(MouseUpTag) && AgeAudioInterface != null) {
            AgeAudioInterface.PlaySound(MouseUpTag);
        }
    }

    private void MouseDown(Vector2 cursor) {
        if (!string.IsNullOrEmpty(MouseDownTag) && AgeAudioInterface != null) {
            AgeAudioInterface.PlaySound(MouseDownTag);
        }
    }

    /// <summary>
    /// true plays OnVisibleTag and false plays OnInvisibleTag. Each is skipped when its tag is
    /// empty.
    /// </summary>
    private void OnVisible(bool visible) {
        if (visible) {
            if (!string.IsNullOrEmpty(OnVisibleTag) && AgeAudioInterface != null) {
                AgeAudioInterface.PlaySound(OnVisibleTag);
            }
        } else {
            if (!string.IsNullOrEmpty(OnInvisibleTag) && AgeAudioInterface != null) {
                AgeAudioInterface.PlaySound(OnInvisibleTag);
            }
        }
    }

    private void Awake() {
        privateTransform = GetComponent<AgeTransform>();
        
        // The template is copied again on load, so its values replace any tags saved on this
        // component.
        if (AudioTemplate != null) {
            CopyTemplate(AudioTemplate);
        }
    }
    
    private void CopyTemplate(AgeAudioTemplate template) {
        MouseEnterTag = template.MouseEnterTag;
        MouseLeaveTag = template.MouseLeaveTag;
        MouseDownTag = template.MouseDownTag;
        MouseUpTag = template.MouseUpTag;
        OnVisibleTag = template.OnVisibleTag;
        OnInvisibleTag = template.OnInvisibleTag;
    }

	#endregion

	#region Private Fields
    [SerializeField] private AgeAudioTemplate audioTemplate;
    [SerializeField] private string mouseEnterTag;
    [SerializeField] private string mouseLeaveTag;
    [SerializeField] private string mouseDownTag;
    [SerializeField] private string mouseUpTag;
    [SerializeField] private string onVisibleTag;
    [SerializeField] private string onInvisibleTag;
    private AgeTransform privateTransform;
	#endregion
}
