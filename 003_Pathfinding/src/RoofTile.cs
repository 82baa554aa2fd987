/*
 * Switches a TextureVariance's Y index between its captured starting value and that value plus
 * poweredYVarianceBonus, reapplying the variance each time. Init must run first, since both apply
 * methods build on the index it stores.
 */
using UnityEngine;

public class RoofTile : MonoBehaviour
{
    #region Serialized fields 
    [SerializeField]
    private TextureVariance textureVariance;
    [SerializeField]
    private int poweredYVarianceBonus;
    #endregion

    #region Not-serialized fields

    private int initYVarianceIndex;
    #endregion

    #region Public methods
    public void Init()
    {
        this.initYVarianceIndex = this.textureVariance.YVarIndex;
    }
    public void ApplyPoweredTextureVariance()
    {
        this.textureVariance.YVarIndex = this.initYVarianceIndex + this.poweredYVarianceBonus;
        this.textureVariance.ApplyVariance();
    }

    public void ApplyUnpoweredTextureVariance()
    {
        this.textureVariance.YVarIndex = this.initYVarianceIndex;
        this.textureVariance.ApplyVariance();
    }
    #endregion
}
