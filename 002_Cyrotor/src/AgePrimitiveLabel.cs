/*
 * Turns a string into lines of text for one font and builds a quad for each glyph. Setting Text or
 * ForceCaps, or a change in the transform's size, runs ComputeText. ComputeText localizes text
 * that starts with '%', splits it on line breaks, can uppercase and word-wrap each line, can grow
 * the height, and marks the mesh channels dirty. In play mode Render takes a mesh under the font's
 * render material, and RenderText rewrites it only while dirty flags are set, padding with
 * invisible quads up to the capacity ComputeText recorded. The static CleanLine buffer is scratch
 * space shared by every label, and each measuring or uppercasing step overwrites it.
 */
using System.Collections.Generic;
using System.Text;
using Cyrotor;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveLabel : AgePrimitive
{
    #region Events
    /// <summary>
    /// Goes through the Text setter, so an unchanged string does nothing and a new one recomputes
    /// the lines.
    /// </summary>
    private void OnApplyText(string text)
    {
        Text = text;
    }
    #endregion Events

    #region Public Members
    public AgeFont Font;
    /// <summary>
    /// Wrapping measures against AgeTransform.Width. OnPositionRecomputed reruns ComputeText when
    /// the size changes, so lines are redistributed when the width changes.
    /// </summary>
    public bool WordWrap;
    public bool AdjustHeightToContent;
    /// <summary>
    /// Each value names a row (Lower, Middle, AscendMiddle or Upper) and a column (Left, Center or
    /// Right). RenderText reads the row for the vertical offset and the column for each line's
    /// horizontal offset.
    /// </summary>
    public AgeTextAnchor Alignement = AgeTextAnchor.MiddleCenter;

    /// <summary>
    /// Static, so all labels share it. It holds whatever the latest AgeUtils.CleanLine or RaiseCaps
    /// call wrote, so read it right after the call that fills it.
    /// </summary>
    public static System.Text.StringBuilder CleanLine = new System.Text.StringBuilder(512);

    /// <summary>
    /// Receives each eight-character color code read in RenderText, so no new string is allocated
    /// per code.
    /// </summary>
    private static StringBuilder colorFormat = new StringBuilder(8);

    /// <summary>
    /// The current index of the character rendered, -1 if not a text animation
    /// </summary>
    public int CurrentCharInLine { get; set; }
    /// <summary>
    /// ComputeText resets both this and CurrentCharInLine to -1, so a letter animation has to set
    /// them again after every text change.
    /// </summary>
    public int CurrentLine { get { return currentLine; } set { currentLine = value; } }

    /// <summary>
    /// The uppercasing is baked into textLines, not applied at render time, so a change has to
    /// rerun ComputeText.
    /// </summary>
    public bool ForceCaps
    {
        get
        {
            return forceCaps;
        }

        set
        {
            if (forceCaps != value)
            {
                forceCaps = value;
                ComputeText();
            }
        }
    }

    /// <summary>
    /// Returns the live list that ComputeText rebuilds, not a copy. The setter discards its value.
    /// </summary>
    public List<string> TextLines { get { return textLines; } private set { } }
    /// <summary>
    /// Assigning an equal string does nothing. ForceText recomputes anyway.
    /// </summary>
    public string Text
    {
        get
        {
            return text;
        }

        set
        {
            if (text != value)
            {
                text = value;
                ComputeText();
            }
        }
    }
    #endregion Public Members

    #region Public Methods
    /// <summary>
    /// Rebuilds textLines from Text and chooses which mesh channels RenderText must rewrite. With
    /// no Font it logs a warning and returns, leaving textLines and the dirty flags unchanged.
    /// </summary>
    public void ComputeText()
    {
        if (Font == null)
        {
            Diagnostics.LogWarning("Trying to compute text for AgePrimitiveLabel <{0}> with a null font", this.name);
            return;
        }

        // Localization
        bool doLocalizeString = false;
        // Only text whose first character is '%' goes to the localizer. Any other text, or any
        // text when no AgeLocalizer instance exists, is used as is.
        if (!string.IsNullOrEmpty(this.Text) && (this.Text[0] == '%') && (AgeLocalizer.Instance != null))
        {
            doLocalizeString = true;
        }

        if (doLocalizeString && (AgeLocalizer.Instance != null))
        {
            AgeLocalizer.Instance.LocalizeString(this.Text, out this.translatedText);
        }
        else
        {
            this.translatedText = this.Text;
        }
        AgeUtils.CleanLine(this.translatedText, ref CleanLine);

        // capacity is the largest CleanLine length seen so far and never shrinks. A longer text
        // needs more quads, so the mesh structure is rebuilt. Otherwise the quad count stays the
        // same and only the vertices, colors and both UV sets are redone; RenderText fills the
        // unused quads with invisible ones.
        if (CleanLine.Length > this.capacity)
        {
            this.capacity = CleanLine.Length;
            if (this.AgeMesh != null)
            {
                this.AgeMesh.MarkDirtyStructure();
            }
        }
        else
        {
            if (this.AgeMesh != null)
            {
                this.AgeMesh.MarkDirtyVertex();
                this.AgeMesh.MarkDirtyColor();
                this.AgeMesh.MarkDirtyUv();
                this.AgeMesh.MarkDirtyUv2();
            }
        }

        // Any text change cancels a running letter animation, so the whole text is shown again.
        this.CurrentLine = -1;
        this.CurrentCharInLine = -1;

        int previousPos = 0;
        int currentPos = 0;
        bool previousIsCR = false;

        this.textLines.Clear();

        // Null or empty text leaves textLines empty and skips wrapping and height adjustment. The
        // text is split on '\n' and '\r', and two break characters in a row count as one break:
        // "a\r\nb" and "a\n\nb" both give ["a", "b"]. A third break in a row starts an empty line,
        // so "a\n\n\nb" gives ["a", "", "b"]. currentPos always equals i.
        if (!string.IsNullOrEmpty(this.translatedText))
        {
            // carriage return handling
            for (int i = 0; i < translatedText.Length; i++)
            {
                char currentChar = translatedText[i];
                if (!previousIsCR)
                {
                    if (currentChar == '\n' || currentChar == '\r')
                    {
                        if (!ForceCaps)
                        {
                            this.textLines.Add(translatedText.Substring(previousPos, currentPos - previousPos));
                        }
                        else
                        {
                            // RaiseCaps writes into the shared CleanLine buffer. capacity has
                            // already been taken from that buffer above, so overwriting it here
                            // does not change capacity.
                            this.textLines.Add(this.RaiseCaps(translatedText.Substring(previousPos, currentPos - previousPos)));
                        }

                        previousPos = currentPos + 1;
                        previousIsCR = true;
                    }
                    else
                    {
                        previousIsCR = false;
                    }
                }
                else
                {
                    if (currentChar == '\n' || currentChar == '\r')
                    {
                        previousPos++;
                    }
                    previousIsCR = false;
                }

                currentPos++;
            }

            // The text after the last break becomes the final line. When there is no break, the
            // whole text is the only line.
            if (!ForceCaps)
            {
                this.textLines.Add(translatedText.Substring(previousPos, currentPos - previousPos));

            }
            else
            {
                this.textLines.Add(this.RaiseCaps(translatedText.Substring(previousPos, currentPos - previousPos)));
            }

            // Wrapping part !
            if (this.WordWrap)
            {
                // textLines grows while this loop runs. Each split inserts the remainder right
                // after line i, so the next pass wraps that remainder in turn. The 1000 bound
                // limits the passes, so lines at index 1000 or later stay unwrapped.
                for (int i = 0; i < this.textLines.Count && i < 1000; i++)
                {
                    float availableWidth = this.AgeTransform.Width;
                    // A line is measured in its CleanLine form, and only lines wider than the
                    // transform are split.
                    AgeUtils.CleanLine(this.textLines[i], ref CleanLine);

                    // Evaluate wether the text fit entirely in the available width
                    float wholeWidth = this.Font.ComputeTextWidth(CleanLine.ToString(), false, false);
                    if (wholeWidth > availableWidth)
                    {
                        int cut = 0;
                        int indexOfLastSpace = -1;
                        wholeWidth = 0f;
                        // Grows a prefix one character at a time until its measured width reaches
                        // the available width, remembering the last space seen inside that prefix.
                        // A '#' is taken as the start of an eight-character color code and skipped
                        // without measuring.
                        while (wholeWidth < availableWidth && cut < this.textLines[i].Length)
                        {
                            // exception : point the eventual color format code
                            if (this.textLines[i][cut] == '#')
                            {
                                cut += 8;
                            }
                            else
                            {
                                // We give a try adding the next char
                                this.subString = this.textLines[i].Substring(0, cut + 1);
                                if (this.textLines[i][cut] == ' ')
                                {
                                    indexOfLastSpace = cut;
                                }
                                AgeUtils.CleanLine(this.subString, ref CleanLine);
                                wholeWidth = this.Font.ComputeTextWidth(CleanLine.ToString(), false, false);
                                cut++;
                            }
                        }

                        // A space was found, so the line is split there and the space is dropped.
                        // For "one two three" overflowing inside "three", the line becomes "one
                        // two" and "three" moves to the next line.
                        if (indexOfLastSpace != -1)
                        {
                            this.subString = this.textLines[i].Substring(0, indexOfLastSpace);
                            this.remainingString = this.textLines[i].Substring(indexOfLastSpace + 1);
                            this.textLines[i] = this.subString;
                            if (i == this.textLines.Count - 1)
                            {
                                this.textLines.Add(this.remainingString);
                            }
                            else
                            {
                                this.textLines.Insert(i + 1, this.remainingString);
                            }
                        }
                        else
                        {
                            // With no space, the line is broken inside the word. For "ABCDEFGH"
                            // with room for five characters, prefixes of 1 to 6 characters are
                            // measured and the loop stops with cut at 6. Then t = 5 gives "ABCDE"
                            // and "FGH". Mathf.Max keeps at least one character on line i. An
                            // empty line is never split.
                            if (this.textLines[i].Length > 0)
                            {
                                cut = 0;
                                wholeWidth = 0f;
                                while (wholeWidth < availableWidth && cut < this.textLines[i].Length - 1)
                                {
                                    this.subString = this.textLines[i].Substring(0, cut + 1);
                                    AgeUtils.CleanLine(this.subString, ref CleanLine);
                                    wholeWidth = this.Font.ComputeTextWidth(CleanLine.ToString(), false, false);
                                    cut++;
                                }

                                if (cut > 0)
                                {
                                    int t = Mathf.Max(1, cut - 1);
                                    this.subString = this.textLines[i].Substring(0, t);
                                    this.remainingString = this.textLines[i].Substring(t);
                                    this.textLines[i] = this.subString;
                                    if (i == this.textLines.Count - 1)
                                    {
                                        this.textLines.Add(this.remainingString);
                                    }
                                    else
                                    {
                                        this.textLines.Insert(i + 1, this.remainingString);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Adjust height
            if (AdjustHeightToContent)
            {
                // The height only grows. Three lines at LineHeight 20 need 60, so a transform 50
                // high becomes 60, while one 80 high keeps 80.
                float MinRequestedHeight = (this.textLines.Count * this.Font.LineHeight);
                if (MinRequestedHeight > this.AgeTransform.Height)
                {
                    this.AgeTransform.Height = MinRequestedHeight;
                }
            }
        }
    }

    /// <summary>
    /// Change the text with a new string content and refresh the mesh
    /// lot of allocations !
    /// </summary>
    /// <param name="content"></param>
    public void ForceText(string content)
    {
        // Writes the field directly, bypassing the equality check in Text, so ComputeText runs
        // even for an unchanged string.
        text = content;
        ComputeText();
    }

    public override void OnPositionRecomputed()
    {
        base.OnPositionRecomputed();

        // we will trigger reassembly if size only has been modified because we need to redistribute lines in labels when width changes for instance
        Rect pos = AgeTransform.Position;
        // oldDimensions starts as a zero rect, so the first non-zero size triggers a recompute. A
        // move that keeps the size does not, because only the size feeds wrapping and height
        // adjustment.
        if (pos.width != this.oldDimensions.width || pos.height != this.oldDimensions.height)
        {
            ComputeText();
        }
        // Stored on every call, so each size change triggers only one recompute.
        this.oldDimensions = pos;
    }

    public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        // Without a Font nothing is drawn, not even the base primitive.
        if (Font != null)
        {
            base.Render(renderInfo, alpha, z, zBias);

            if (Application.isPlaying)
            {
                // In play mode the mesh comes from the builder for the font's render material.
                // Glyph data is rebuilt only while dirty flags are left set, and RenderText
                // receives the negated z.
                AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(Font.GetRenderMaterial(), this);

                if (AgeMesh.DirtyFlags != AgeRenderFlags.None)
                {
                    RenderText(renderInfo, alpha, -z);
                }
            }
            else
            {
                // In edit mode the text is drawn immediately through RenderTextGL with
                // Font.Material on every call, using textLines as ComputeText left them.
                renderInfo.MeshBuilder.CheckMaterialSwitch(Font.Material, null);
                renderInfo.MeshBuilder.RenderTextGL(Font, renderInfo, TintColor, this.Alignement, -1, this.textLines.Count, textLines, ' ', alpha, z, this.name);
            }
        }
    }
    #endregion Public Methods

    #region Protected Methods
    protected override void Awake()
    {
        base.Awake();

        // Only swaps to the high-definition font at runtime and for transforms that are not
        // fixed-size. A null Font is left as is.
        if (AgeUtils.HighDefinition && Font != null && Font.HighdefAlternate != null && Application.isPlaying && !AgeTransform.FixedSize)
        {
            Font = Font.HighdefAlternate;
        }

    }
    #endregion Protected Methods

    #region Private Methods
    /// <summary>
    /// Registers the font with the atlas together with this label's transform.
    /// </summary>
    private void OnBuildAtlas(AgeAtlas atlas)
    {
        if (Font != null)
        {
            atlas.AddFont(Font, this.AgeTransform);
        }
    }

    /// <summary>
    /// Changes only a to z, subtracting 32 from each, so 'a' (97) becomes 'A' (65). Every other
    /// character, including accented letters, passes through unchanged. The result is built in the
    /// shared CleanLine buffer and returned as a new string.
    /// </summary>
    private string RaiseCaps(string line)
    {
        CleanLine.Length = 0;
        CleanLine.Append(line);
        int length = CleanLine.Length;
        // http://www.asciitable.com/ 
        // A 65 Z 90 a 97 z 122
        char tmp;
        for (int i = 0; i < length; i++)
        {
            tmp = CleanLine[i];
            if (tmp >= 97
                && tmp <= 122)
            {
                tmp -= (char)32;
                CleanLine[i] = tmp;
            }
        }

        return CleanLine.ToString();
    }

    /// <summary>
    /// Appends one quad per drawable glyph to each mesh list whose dirty flag is set. It then pads
    /// with invisible quads up to capacity, so the quad count matches the one the structure was
    /// built for. currentChar counts the quads emitted. Color codes, escapes and characters without
    /// font info emit none.
    /// </summary>
    private void RenderText(AgeRenderInfo renderInfo, float alpha, float z)
    {
        Color prevColor = TintColor;

        // colorFlipped and altColor persist across characters and lines, so a color code stays in
        // effect until a revert code or an unreadable code.
        bool colorFlipped = false;
        Color altColor = TintColor;

        List<Vector3> vertices = AgeMesh.VertexList;
        List<Color> colors = AgeMesh.ColorList;
        List<Vector2> uvs = AgeMesh.UvList;
        List<Vector2> uv2s = AgeMesh.Uv2List;
        List<int> quadList = AgeMesh.QuadList;

        // Going thru the list of chars, accumulating colors
        int currentChar = 0;
        if (!string.IsNullOrEmpty(translatedText))
        {
            int endBound = (CurrentLine < 0 ? TextLines.Count : CurrentLine + 1);

            float totalHeight = endBound;
            float xWriteOffset = 0f;
            float yWriteOffset = renderInfo.RenderPosition.y;

            // Example for a Middle row with an area 100 high, 2 drawn lines and LineHeight 20: the
            // offset grows by 50 - 20 = 30. AscendMiddle centers the first line by half the
            // ascender instead of half a line height. Upper rows start at the top of the area.
            if (Alignement == AgeTextAnchor.LowerLeft || Alignement == AgeTextAnchor.LowerCenter || Alignement == AgeTextAnchor.LowerRight)
            {
                // LowerLeft-LowerCenter-LowerRight
                yWriteOffset += renderInfo.RenderPosition.height - totalHeight * Font.LineHeight;
            }
            else if (Alignement == AgeTextAnchor.MiddleLeft || Alignement == AgeTextAnchor.MiddleCenter || Alignement == AgeTextAnchor.MiddleRight)
            {
                // MiddleLeft-MiddleCenter-MiddleRight
                yWriteOffset += renderInfo.RenderPosition.height * 0.5f - totalHeight * Font.LineHeight * 0.5f;
            }
            else if (Alignement == AgeTextAnchor.AscendMiddleLeft || Alignement == AgeTextAnchor.AscendMiddleCenter || Alignement == AgeTextAnchor.AscendMiddleRight)
            {
                // AscendMiddleLeft-AscendMiddleCenter-AscendMiddleRight
                yWriteOffset += renderInfo.RenderPosition.height * 0.5f - Font.Ascender * 0.5f - (totalHeight - 1) * Font.LineHeight * 0.5f;
            }
            else
            {
                // UpperLeft-UpperCenter-UpperRight, nothing to do, borderline case
            }

            yWriteOffset += Font.LineHeight - Font.Descender - 1f;

            // A fractional offset is rounded and then lowered by one, so 30.7 becomes 31 and then
            // 30. A whole 30 stays 30. Glyphs are placed on whole pixels either way.
            if (yWriteOffset != Mathf.Round(yWriteOffset))
            {
                yWriteOffset = Mathf.Round(yWriteOffset);
                yWriteOffset--;
            }

            // Rendering line per line
            for (int line = 0; line < endBound; line++)
            {
                // Allocate necessary structures
                Vector2 size;
                Vector2 delta;
                Rect charinfo;
                float xAdvance;

                // Compute line anchor
                float lineXoffset = renderInfo.RenderPosition.x;

                if (line > textLines.Count)
                {
                    Diagnostics.LogWarning("Invalid line number " + line);
                }

                // Align horizontally
                AgeUtils.CleanLine(textLines[line], ref CleanLine);
                float lineWidth = Font.ComputeTextWidth(CleanLine, false);
                if (Alignement == AgeTextAnchor.LowerRight || Alignement == AgeTextAnchor.MiddleRight || Alignement == AgeTextAnchor.AscendMiddleRight || Alignement == AgeTextAnchor.UpperRight)
                {
                    lineXoffset += renderInfo.RenderPosition.width - lineWidth;
                }
                else if (Alignement == AgeTextAnchor.LowerCenter || Alignement == AgeTextAnchor.MiddleCenter || Alignement == AgeTextAnchor.AscendMiddleCenter || Alignement == AgeTextAnchor.UpperCenter)
                {
                    lineXoffset += (renderInfo.RenderPosition.width - lineWidth) * 0.5f;
                }
                lineXoffset = Mathf.Round(lineXoffset);

                // used for letter animations, so that we only rend the letter we want
                int numCharsInLine;
                // For letter animation, only the last drawn line is cut to CurrentCharInLine + 1
                // characters, so a value of 2 shows three characters. The count uses raw
                // characters, so color codes and escapes take up positions.
                if (line == (endBound - 1) && CurrentCharInLine >= 0 && textLines[line].Length > 0)
                {
                    numCharsInLine = CurrentCharInLine + 1;
                }
                else
                {
                    numCharsInLine = textLines[line].Length;
                }

                // Fill up quads
                for (int index = 0; index < numCharsInLine; index++)
                {
                    char currentCharInLine;
                    // An animation index past the end of the line is logged and treated as a
                    // space.
                    if (index >= textLines[line].Length)
                    {
                        Diagnostics.LogWarning("Current length : " + numCharsInLine + ", Current line " + line + " Invalid char fetched number " + index + " in line length " + textLines[line].Length + " = " + textLines[line]);
                        currentCharInLine = ' ';
                    }
                    else
                    {
                        currentCharInLine = textLines[line][index];
                    }

                    // reading color codes
                    while (currentCharInLine == '#'
                           && index <= textLines[line].Length - 8 &&
                           textLines[line][index + 8 - 1] == '#')
                    {
                        // A code is eight characters that begin and end with '#'. index moves past
                        // the code, and the loop repeats for codes written back to back. A revert
                        // code or an unparsable code returns to TintColor; a parsable one switches
                        // to altColor. If a code ends the line, currentCharInLine stays '#', and
                        // the index check below keeps it from being drawn.
                        colorFormat.Length = 0;

                        // The string class provided by unity has no contains/symbol overload to call with a char or char*
                        // We have to do that to compare with new strings without garbaging heap
                        colorFormat.Append(textLines[line], index, 8);

                        // moving index, CurrentChar
                        index += 8;
                        if (index < textLines[line].Length)
                        {
                            currentCharInLine = textLines[line][index];
                        }

                        if (AgeUtils.IsColorFormatRevert(colorFormat))
                        {
                            colorFlipped = false;
                        }
                        else if (AgeUtils.HexaKeyToColor(colorFormat, out altColor))
                        {
                            // Set the colorFlipped bool
                            colorFlipped = true;
                        }
                        else
                        {
                            colorFlipped = false;
                        }
                    }

                    // Exception management
                    if (currentCharInLine == '\\')
                    {
                        // A backslash starts an escape that runs to the next backslash.
                        // ParseCharCode turns that span into one character, and index moves to the
                        // closing backslash, so the loop's increment steps past it. A backslash
                        // with no closing one is drawn as itself.
                        int pos = textLines[line].IndexOf('\\', index + 1);
                        if (pos != -1)
                        {
                            currentCharInLine = AgeUtils.ParseCharCode(textLines[line], index, pos);
                            index += (pos - index);
                        }
                    }

                    if (index < textLines[line].Length)
                    {
                        // Gather various informations
                        if (Font.GetCharInfo(currentCharInLine, out size, out delta, out charinfo, out xAdvance))
                        {
                            // Adjust to atlas coordinate
                            float xMin = charinfo.xMin;
                            float xMax = charinfo.xMax;
                            float yMax = charinfo.yMax;
                            float yMin = charinfo.yMin;

                            // Computes actual billboard coordinates
                            float xStart = lineXoffset + delta.x;
                            float xEnd = lineXoffset + delta.x + size.x;
                            float yStart = yWriteOffset + delta.y + size.y;
                            float yEnd = yWriteOffset + delta.y;
                            // Vertex y values are mirrored as RenderArea.height + 1 - y. yStart
                            // comes from the glyph's delta.y + size.y and yEnd from delta.y alone.
                            yEnd = renderInfo.RenderArea.height + 1f - yEnd;
                            yStart = renderInfo.RenderArea.height + 1f - yStart;

                            // Each channel is written only when its dirty flag is set, so a
                            // color-only change leaves vertices and UVs untouched. Every written
                            // channel gets four entries per quad.
                            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Color) != AgeRenderFlags.None)
                            {
                                // Pushing colors
                                if (!colorFlipped)
                                {
                                    prevColor = TintColor;
                                }
                                else
                                {
                                    prevColor = altColor;
                                }
                                // The vertex alpha is the alpha of the chosen color multiplied by
                                // the alpha passed in.
                                prevColor.a *= alpha;

                                colors.Add(prevColor);
                                colors.Add(prevColor);
                                colors.Add(prevColor);
                                colors.Add(prevColor);
                            }

                            // Corners are written in the order (xStart, yStart), (xStart, yEnd),
                            // (xEnd, yEnd), (xEnd, yStart). The UVs below follow the same order,
                            // from (xMin, yMin) to (xMax, yMin).
                            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Vertex) != AgeRenderFlags.None)
                            {
                                // Adding vertices
                                RenderVertex(renderInfo, vertices, xStart, yStart, z);
                                RenderVertex(renderInfo, vertices, xStart, yEnd, z);
                                RenderVertex(renderInfo, vertices, xEnd, yEnd, z);
                                RenderVertex(renderInfo, vertices, xEnd, yStart, z);
                            }

                            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv) != AgeRenderFlags.None)
                            {
                                Vector2 temp = Vector2.zero;
                                // Add UV
                                temp.Set(xMin, yMin);
                                uvs.Add(temp);
                                temp.Set(xMin, yMax);
                                uvs.Add(temp);
                                temp.Set(xMax, yMax);
                                uvs.Add(temp);
                                temp.Set(xMax, yMin);
                                uvs.Add(temp);
                            }

                            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv2) != AgeRenderFlags.None)
                            {
                                RenderUv2(renderInfo, uv2s, xStart, yStart);
                                RenderUv2(renderInfo, uv2s, xStart, yEnd);
                                RenderUv2(renderInfo, uv2s, xEnd, yEnd);
                                RenderUv2(renderInfo, uv2s, xEnd, yStart);
                            }

                            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Structure) !=
                                AgeRenderFlags.None)
                            {
                                // Takes the last four entries of the vertex list as this quad.
                                int iVert = vertices.Count - 4;
                                quadList.Add(iVert);
                                quadList.Add(iVert + 1);
                                quadList.Add(iVert + 2);
                                quadList.Add(iVert + 3);
                            }

                            currentChar++;

                            // The pen moves by xAdvance rather than by the quad width, so spacing
                            // follows the font's advance values.
                            lineXoffset += xAdvance;
                        }
                    }
                }
                yWriteOffset += Font.LineHeight;
            }
        }

        // Serve null quads
        for (int i = currentChar; i < this.capacity; i++)
        {
            // Pads from the number of quads emitted up to capacity. With capacity 12 and 9 glyphs
            // drawn, three quads are added with a transparent color, zero positions and zero UVs.
            // A shorter text therefore hides its leftover quads instead of shrinking the mesh.
            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Color) != AgeRenderFlags.None)
            {
                // Keeps the RGB of the last color used but sets alpha to zero.
                prevColor.a = 0f;

                colors.Add(prevColor);
                colors.Add(prevColor);
                colors.Add(prevColor);
                colors.Add(prevColor);
            }

            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Vertex) != AgeRenderFlags.None)
            {
                Vector3 vertice = Vector3.zero;
                vertices.Add(vertice);
                vertices.Add(vertice);
                vertices.Add(vertice);
                vertices.Add(vertice);
            }

            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv) != AgeRenderFlags.None)
            {
                Vector2 temp = Vector2.zero;
                uvs.Add(temp);
                uvs.Add(temp);
                uvs.Add(temp);
                uvs.Add(temp);
            }

            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv2) != AgeRenderFlags.None)
            {
                Vector2 temp = Vector2.zero;
                uv2s.Add(temp);
                uv2s.Add(temp);
                uv2s.Add(temp);
                uv2s.Add(temp);
            }

            if ((AgeMesh.DirtyFlags & AgeRenderFlags.Structure) !=
                AgeRenderFlags.None)
            {
                int iVert = vertices.Count - 4;
                quadList.Add(iVert);
                quadList.Add(iVert + 1);
                quadList.Add(iVert + 2);
                quadList.Add(iVert + 3);
            }
        }
    }
    #endregion Private Methods

    #region Private Members

    /// <summary>
    /// The current index in the textLines array, -1 if we want to display all chars
    /// </summary>
    private int currentLine = -1;
    /// <summary>
    /// Filled by ComputeText, read by RenderText, by the edit-mode GL path and through TextLines.
    /// </summary>
    private List<string> textLines = new List<string>();
    /// <summary>
    /// The size recorded at the last OnPositionRecomputed call.
    /// </summary>
    private Rect oldDimensions = Rect.MinMaxRect(0, 0, 0, 0);
    /// <summary>
    /// Text after localization. When it is null or empty, RenderText emits only padding quads.
    /// </summary>
    private string translatedText;

    [SerializeField]
    private string text = string.Empty;
    /// <summary>
    /// Highest CleanLine length seen, counted in quads. RenderText pads every rebuild up to it.
    /// </summary>
    private int capacity;

    /// <summary>
    /// Scratch strings for the wrap split in ComputeText.
    /// </summary>
    private string subString;
    private string remainingString;

    [SerializeField]
    private bool forceCaps;
    #endregion Private Members
}
