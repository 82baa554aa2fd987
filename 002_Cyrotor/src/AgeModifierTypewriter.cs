using UnityEngine;

/// <summary>
/// Intercepts the Update() call of an AgePrimitiveLabel to do all the modifying
/// </summary>
/// <remarks>
/// This class is dependant on the behaviour of AgePrimitiveLabel.Update()
/// </remarks>
public class AgeModifierTypewriter : AgeModifier
{
    /// <summary>
    /// Total number of characters in label
    /// </summary>
    int totalChars;
    
    /// <summary>
    /// Current "global" character, as if text was a single non-word-wrapped line.
    /// </summary>
    int currentGlobalChar;
    
    /// <summary>
    /// Current "local" character, as if text was only the current line.
    /// </summary>
    int currentCharInLine;
    
    /// <summary>
    /// Current line
    /// </summary>
    int currentLine;
    
    /// <summary>
    /// Handle to controlled label
    /// </summary>
    AgePrimitiveLabel controlLabel;
     
    /// <summary>
    /// Perform initialization
    /// </summary>
    public override void StartAnimation()
    {
        // Init runs here if it has not run yet, so starting works even before initialization.
        if(!initialized)
            Init();
        
        if(controlLabel != null)
        {            
            // The length is captured only at start, so text changed later is not recounted until
            // the next start.
            totalChars = controlLabel.Text.Length;
            
            currentGlobalChar = 0;
            currentCharInLine = 0;
            currentLine = 0;
            
            // The modifier and the label are reset together so they agree on the starting
            // position.
            controlLabel.CurrentCharInLine = 0;
            controlLabel.CurrentLine = 0;
        }
          
        // The base start runs only after the counters above are reset.
        base.StartAnimation();
    }
    
    /// <summary>
    /// Updates how much of the label's text is shown
    /// </summary>
    protected override void SpecificUpdate()
    {
        // The rounding makes charactersToAdd the new total minus the characters already shown. For
        // example, 0.5 of 21 characters rounds to 10; with 7 already shown, 3 are added.
        if(started && !completed && controlLabel != null)
        {
            UpdateTiming();
            
            // Calculate how many new characters we should add, given speed and timing, 
            // and subtract the number of characters we've already rendered.
            int charactersToAdd = Mathf.RoundToInt( EvaluateValue(0,1) * totalChars ) - currentGlobalChar;
            
            // Update current character position
            currentGlobalChar += charactersToAdd;
            // The in-line count grows by the same amount; running past the end of a line is
            // handled below.
            currentCharInLine += charactersToAdd;
          
            // With no wrapped lines, the label is held at the first line and first character.
            if(controlLabel.TextLines.Count > 0)
            {
                // Check if we have run past the length of current line        
                int charactersInCurrentLine = controlLabel.TextLines[currentLine].Length;
                // Moving to the next line resets the in-line count to 0. For example, with a
                // 10-character line and a count of 12, the modifier moves to the next line at
                // character 0, and the two extra characters are not carried over.
                while(currentLine < controlLabel.TextLines.Count
                  && currentCharInLine > charactersInCurrentLine)
                { 
                    ++currentLine;
                    currentCharInLine = 0;
                }               
                
                // Update clip parameters
                controlLabel.CurrentLine = currentLine;
                controlLabel.CurrentCharInLine = currentCharInLine;
            }
            else
            {
                controlLabel.CurrentLine = 0;
                controlLabel.CurrentCharInLine = 0;
            }
        }
        
        if (started && completed && controlLabel != null)
        {
               // Once completed, both values are set to -1, and this is repeated on every update
               // after that.
               controlLabel.CurrentLine = -1;
               controlLabel.CurrentCharInLine = -1;
        }
    }
    
    /// <summary>
    /// Caches Component lookups to make the modifier animation faster / more efficient.
    /// </summary>
    protected override void Awake()
    {
        // The label is looked up once. Without an AgePrimitiveLabel it is null, and both
        // StartAnimation and SpecificUpdate then skip the label.
        base.Awake();
        
        // Cache handle to controlled label
        controlLabel = GetComponent<AgePrimitiveLabel>();
    }     
}
