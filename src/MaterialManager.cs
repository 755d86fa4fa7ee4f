/*
 * Holds serialized references to the materials used across the UI, with helpers that give a widget
 * a material only when it has none and swap a texture's shader by name, falling back to a fixed
 * shader when the name is not found.
 */
using UnityEngine;
using System;

[Serializable]
public class MaterialManager
{
    public Material OptionWindowMaterial;
    public Material UnitViewBGMaterial;
    public Material UnitViewBlueHealthBarM,UnitViewRedHealthBarMat, UnitViewiconBGMaterial;
    public Material UIControllerActiveMaterial, UIControllerBulletMateral;
    public Material ChooseUnitUnitNamesMaterial;
    public Material InGameBackgroundMaterial;
    public Material TutorialInfoMaterial;
    public Material GameOverBodyMaterial, GameOverStarIconMaterial, GameOverIconDoneMaterial, GameOverIconNotDoneMaterial;
    public Material EndTurnMaterial;
    public Material PauseBodyMaterial;
    public Material ToolTipBodyMaterial, ToolTipBorderMaterial, ToolTipNextMaterial;
    public Material InfoBodyMaterial, InfoBonusMaterial;
    public Material[] InfoBonusMaterials;

    /// <summary>
    /// Assigns only when the texture has no material yet, so a material already set on it is kept.
    /// </summary>
    public void SetMaterial(UITexture texture,Material textureMaterial)
    {
        if (texture.material == null)
        {
            texture.material = textureMaterial;
        }
    }
    public void SetMaterial(UISprite sprite, Material spriteMaterial)
    {
        if (sprite.material == null)
        {
            // The material is set on the sprite's atlas, not the sprite, so it applies to every
            // sprite drawn from that atlas.
            sprite.atlas.spriteMaterial = spriteMaterial;
        }
    }
    public void SetShader(UITexture texture,string shaderName)
    {
        Shader newShader = Shader.Find(shaderName);
        if (newShader != null)
        {
            // texture.material must already exist, since both branches write to its shader.
            texture.material.shader = newShader;
        }
        else
        {
            // When Shader.Find returns null for the given name, this fixed unlit shader is used so
            // the texture still gets a shader.
            texture.material.shader = Shader.Find("Unlit/Transparent Colored");
        }
    }
}
