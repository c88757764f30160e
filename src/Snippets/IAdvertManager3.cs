/*
 * Declares what an advert manager must provide: an ID, keyed configuration, update and draw calls,
 * and starting or stopping ads inside a rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Snippets
{
    interface IAdvertManager3
    {
        String getManagerID();
        void setConfiguration(string key, string configuration);
        bool update();
        void draw();
        void startServingAds(Rectangle rect);
        void stopServingAds();
    }
}
