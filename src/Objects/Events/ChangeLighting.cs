/*
 * Fades the lighting's ambient colour to a fixed target over 100 updates when the hero enters the
 * area, and the trigger stays in play because it is repeatable. The static changingLight flag is
 * shared by every instance, so no fade starts while another is running.
 */
namespace MelneTia.Objects.Events;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

class ChangeLighting : EventTrigger
{
    bool changing;
    int changeCounter;

    Color initialColor;
    Color targetColor;

    public static bool changingLight;

    public ChangeLighting(string targetLight, Rectangle rect) : base(rect, true)
    {
        // targetLight is read as r,g,b integers, for example 255,128,0.
        string [] rgb = targetLight.Split(',');
        targetColor = new Color(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));
    }
    
    public override void Update(GameTime gameTime)
    {
        if (changing)
        {
            changeCounter++;
            // At a counter of 50 the colour is halfway between the captured start colour and the
            // target.
            Sandbox.Self.lighting.AmbientColor = Color.Lerp(initialColor, targetColor, changeCounter/100f);
            if (changeCounter == 100)
            {
                changing = false;
                changeCounter = 0;
                changingLight = false;
            }
        }
        base.Update(gameTime);
    }

    public void OverrideTrigger()
    {
        OnTriggerEvent();
    }

    protected override void OnTriggerEvent()
    {
        if (!changingLight)
        {
            initialColor = Sandbox.Self.lighting.AmbientColor; 
            changingLight = true;
            changing = true;
            base.OnTriggerEvent();

        }
    }


}
