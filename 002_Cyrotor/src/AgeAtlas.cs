using UnityEngine;
using System.Collections.Generic;
using Cyrotor;

//! This object is responsible for keeping track of all the textures referenced by the GUITextures in a given scene and providing a
//! materials and UVs information for reference when the scene is being rendered.
public class AgeAtlas : MonoBehaviour {
    //! The packed texture containing all the textures referenced by the scene
    public Texture2D MegaTexture;
    //! The shared material used to render the atlas onto the screen
    public Material AtlasMaterial;
    //! All textures found at this resource path are forced into the atlas, regardless of whether or not they are referenced directly by the scene
    public string ForceAtlasedPath = null;

    /// <summary>
    /// Width and height of the new mega texture, and also the largest size PackTextures may grow it
    /// to.
    /// </summary>
    public int Size = 1024;
    public int Spacing = 1;

    //! UVs mapping for each referenced texture
    public Dictionary<Texture2D, Rect> TextureMap = null;
    /// <summary>
    /// Owner label given when a texture was first added. A later add of the same texture keeps the
    /// first label.
    /// </summary>
    public Dictionary<Texture2D, string> TextureOwner = null;

    /// <summary>
    /// Keyed by the upper-cased texture name, so lookups ignore case. When two textures share a
    /// name, the first one stays here; the other is still packed but can't be found by name.
    /// </summary>
    public Dictionary<string, Texture2D> TextureLookup = null;

    public static bool BuildAtlas {
        get;
        set;
    }
    

    //! Properly initialize the object. This is required because the object is created via the unity editor rather than normally by the engine
    public void Awake() {
        // The collections only exist after Awake, so Init, AddFont and AddTexture need it to have
        // run first.
        textureList = new List<Texture2D>();
        TextureMap = new Dictionary<Texture2D, Rect>();
        TextureLookup = new Dictionary<string, Texture2D>();
        TextureOwner = new Dictionary<Texture2D, string>();
        fontList = new List<AgeFont>();
    }

    //! Initialize the atlas object
    public void Init() {
        textureList.Clear();
        TextureMap.Clear();
        TextureOwner.Clear();
        fontList.Clear();

        if (!string.IsNullOrEmpty(ForceAtlasedPath)) {
            Object[] x = Resources.LoadAll(ForceAtlasedPath, typeof(Texture2D));
            for (int i = 0; i < x.Length; ++i) {
                // Textures forced in from the resource path all get the owner "Dynamic".
                AddTexture((Texture2D)x[i], "Dynamic");
            }
        }
    }

    //! Add a font to the atlas. Most fonts don't need to be added to the atlas, but labels with the IncorporateFontToAtlas flag set need to be added to the atlas
    public void AddFont(AgeFont font, AgeTransform reference) {
        if (font != null && font.IncorporateToAtlas) {
            if (!this.fontList.Contains(font)) {
                this.fontList.Add(font);
                Diagnostics.Log("Adding font " + font.name + " to GUI atlas, referenced by " + reference.name);
                font.BreakdownToAtlas(this);
            }
        }
    }

    //! Add a texture to the atlas
    public void AddTexture(Texture2D texture, string owner) {
        // Each texture is packed only once, however many controls refer to it.
        if (!this.textureList.Contains(texture)) {
            this.textureList.Add(texture);
            if (!TextureLookup.ContainsKey(texture.name.ToUpper())) {
                TextureLookup.Add(texture.name.ToUpper(), texture);
            } else {
                Diagnostics.LogWarning("Warning : Control " + owner + " uses texture " + texture.name + " which already exists in the lookup");
            }
            TextureOwner.Add(texture, owner);
        }
    }

    //! Rebuild the atlas, including all fonts and textures that were added
    public void Build() {
        Diagnostics.Log("Rebuilding the texture atlas...");
        
        // Setup the mega texture
        MegaTexture = new Texture2D(this.Size, this.Size, TextureFormat.ARGB32, false);
        MegaTexture.filterMode = FilterMode.Bilinear;
        MegaTexture.wrapMode = TextureWrapMode.Clamp;

        // Pack all the textures into a mega texture
        Texture2D[] textures = this.textureList.ToArray();
        // PackTextures uses a padding of 1 and returns UV rects in the 0..1 range, in the same
        // order as the textures array. Textures are shrunk if they don't fit in Size. Passing true
        // makes the packed texture no longer readable from script.
        Rect[] textureMaps = MegaTexture.PackTextures(textures, 1, Size, true);
        // The map is replaced rather than cleared, so anyone holding the old map keeps the old
        // rects.
        TextureMap = new Dictionary<Texture2D, Rect>();
        for(int i=0; i<textures.Length; ++i) {
            this.TextureMap[textures[i]] = textureMaps[i];
        }

        // Update material
        this.AtlasMaterial.mainTexture = MegaTexture;

        // Any fonts in the atlas need to be updated
        for (int i = 0; i < this.fontList.Count; ++i) {
            // This must come after TextureMap is filled, because fonts read their packed rects
            // from it.
            this.fontList[i].FinalizeForAtlas(this);
        }
    }

    private List<Texture2D> textureList;
    private List<AgeFont> fontList;
}
