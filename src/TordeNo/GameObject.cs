/*
 * Models every entity placed in a level: the player (g.krusty), the rats kept in g.duckList,
 * enemies, lifts, stones, tubes, launchers, bombs, switches, teleports, shop spots, eggs and
 * collectible items. Positions are fixed point at 256 units per pixel, with x at the horizontal
 * centre and y just below the bottom edge. At load time loadFromFile reads one object's tokens and
 * objectExtraProcessing turns its pixel position and properties into setup, sometimes writing
 * level-wide state in g instead of configuring this instance. Each frame, controller drives the
 * player, liveRat each rat, liveObject the other objects, checkRatsGlobalProcess spawning, level
 * completion and rat spacing, and render draws. All movement goes through tryToMove and
 * checkSpace, which test the tile map and every solid object in g.gameObjectList. controller and
 * liveRat save oldX/oldY first, because launcher detection, map collision and tube reversal
 * compare against that saved position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Diagnostics;
using Snippets;


namespace TordeNo
{
    // object type as used in the level map
    public enum ObjectType : int
    {
        /// <summary>
        /// loadFromFile casts the integer from the level file straight to this enum, so each
        /// member's numeric value is part of the file format and members must not be reordered.
        /// </summary>
        PLAYER_START,
        RAT_START,
        RAT_END,
        PEDRA_AGAFABLE,
        PEDRA_NO_AGAFABLE,
        UL_TUBE,
        UR_TUBE,
        DL_TUBE,
        DR_TUBE,
        /// <summary>
        /// THROW_UP through THROW_LEFT must stay consecutive, because grabDropObjectProcessing
        /// offsets TileProp.LAUNCH_UP and the launcher tile index by objType - THROW_UP.
        /// </summary>
        THROW_UP = 10,
        THROW_RIGHT,
        THROW_DOWN,
        THROW_LEFT,
        BOMB,
        SWITCH,
        TELEPORT,
        /// <summary>
        /// grabDropObjectProcessing uses objType &gt;= VERTICAL_TUBE to tell the two straight tubes
        /// from the four corner tubes. Only tube types reach that test.
        /// </summary>
        VERTICAL_TUBE = 20,
        HORIZONTAL_TUBE,
        ENEMY1,
        ENEMY2,
        DOOR_BLUE,
        DOOR_RED,
        DOOR_GREEN,
        LIFT1,
        LIFT2,

        /// <summary>
        /// Collected by grabMoney, which adds one to g.money for each one the player touches.
        /// </summary>
        CARGOL,

        NOTIFY,
        SHOP,

        /// <summary>
        /// A walking rat that overlaps an egg is captured by it. Once every rat belongs to the same
        /// egg, liveObject removes the egg.
        /// </summary>
        EGG,


    }





    // object instance
    [DebuggerDisplay("{objType} {x/256},{y/256}")]
    class GameObject : AnimatedCharacter
    {
        /// <summary>
        /// Each avancaSeq call moves the animation on by this many milliseconds, whatever time has
        /// actually passed, so animation speed is tied to the update rate.
        /// </summary>
        const int MILIS_PER_FRAME = 33;
        /// <summary>
        /// 1024 units is 4 pixels. The player uses it to lift itself when climbing a step and to
        /// drop a short distance without entering the fall state.
        /// </summary>
        const int FALL_SPEED = 1024;
        /// <summary>
        /// In pixels. controllerJumping scales it by 256 and compares it with y - lastStableY, so a
        /// landing more than 240 pixels below the highest stable point costs a life.
        /// </summary>
        const int MAX_FALL_HEIGHT = 240;
        /// <summary>
        /// One pixel per frame of walking.
        /// </summary>
        const int RAT_SPEED = 256;
        /// <summary>
        /// 2048 units is 8 pixels, one tile per frame while a rat travels through a tube.
        /// </summary>
        const int TRANSPORT_RAT_SPEED = 2048;
        /// <summary>
        /// Caps checkRatsOut's spawn count, whatever nLevelDucks says.
        /// </summary>
        const int MAX_RATS = 64;

        /// <summary>
        /// Upward movement in pixels for each jump frame, read by controllerJumping from index 0.
        /// The -1 ends the rise, so an unobstructed jump climbs 10+9+9+8+8+7+7+6+5+5+4+3+3+2+1+0 =
        /// 87 pixels before falling.
        /// </summary>
        int[] jumpArray = new int[]
        {
                10, 9, 9, 8, 8, 7, 7, 6, 5, 5, 4, 3, 3, 2, 1, 0, -1,
        };

        /// <summary>
        /// Downward pixels for each fall frame. controllerJumping stops advancing the index before
        /// the -1, so falling speeds up to a terminal 8 pixels per frame.
        /// </summary>
        int[] fallArray = new int[]
        {
                1, 2, 3, 3, 4, 5, 5, 6, 7, 7, 8, -1,
        };

        // in game positions aren't screen position, are an increased size to allow pixel accuracy
        public int x, y;

        /// <summary>
        /// Always +1 (facing right) or -1 (facing left) after init. render mirrors the sprite when
        /// it is -1, and movement code multiplies or tests its sign.
        /// </summary>
        public int dir;       
        /// <summary>
        /// Full extents in fixed point. The collision box spans x - width/2 to x + width/2 and y -
        /// height to y - 1.
        /// </summary>
        public int width, height;

        /// <summary>
        /// For the player, -1 means grounded and any other value indexes jumpArray or fallArray,
        /// and controller hands over to controllerJumping. For PEDRA_NO_AGAFABLE, 1 means falling
        /// and 0 resting, so the landing sound plays once.
        /// </summary>
        public int jumpIndex;
        
        /// <summary>
        /// -1 means the sprite comes from the current animation sequence. Any other value is drawn
        /// unchanged every frame.
        /// </summary>
        public int staticSprite;
     

        /// <summary>
        /// Only loseLife changes it. Reaching zero ends the game.
        /// </summary>
        public int life;

        /// <summary>
        /// checkEnemies calls loseLife when the player overlaps any object with this flag set.
        /// </summary>
        public bool deadly;

        /// <summary>
        /// Frames left before the player can be hurt again. checkEnemies counts it down, and render
        /// uses it to flash the sprite.
        /// </summary>
        public int tempsInvulnerable;

        /// <summary>
        /// The object the player is carrying. While held it is out of g.gameObjectList, so it
        /// neither collides nor updates until dropped.
        /// </summary>
        public GameObject maleta;
        public bool grabbed;

        /// <summary>
        /// Set by saveOldPosition at the start of controller and liveRat. It is also passed to
        /// g.map.checkSpace and used by checkDisparadorRates to detect tile-boundary crossings.
        /// </summary>
        public int oldX, oldY; // used to pass through special objects

        public int casiCaicCount;

        /// <summary>
        /// 0 is up, 1 is right, 3 is left. Odd values are horizontal, which checkTransportadorRates
        /// tests with (flyDir &amp; 1).
        /// </summary>
        public int flyDir;
        /// <summary>
        /// x of the up launcher last used, or -1 after the rat walks off any up launcher. It stops
        /// a rat that lands back on the same launcher from being relaunched at once.
        /// </summary>
        public int lastFlyLauncherX;
        /// <summary>
        /// 0 up, 1 right, 2 down, 3 left, so (transportDir + 2) &amp; 3 gives the reverse
        /// direction.
        /// </summary>
        public int transportDir;

        /// <summary>
        /// Set by a LIFT1 carrying this object and cleared when a jump or fall is processed.
        /// podemDeixarObjecte refuses a drop while it is set.
        /// </summary>
        public bool onPlatform;


        // userful stuff
        public ObjectType objType;
        /// <summary>
        /// Needs isGhost false as well before the player can pick the object up.
        /// </summary>
        public bool canBeGrabbed;
        /// <summary>
        /// Ghost objects never block movement in checkSpace or stuckInsideObject and cannot be
        /// picked up, though they are still found by gt.getObjectListAt.
        /// </summary>
        public bool isGhost;
        /// <summary>
        /// While set, render draws nothing and controller only runs processTeleportMode.
        /// </summary>
        public bool teleportMode;
        /// <summary>
        /// Target and per-frame step of a teleport, all in fixed point.
        /// </summary>
        public int teleportTargetX, teleportTargetY, teleportSpeedX, teleportSpeedY;
        /// <summary>
        /// goingUp marks a rat in the middle of a step climb. goingUpIndex is its position in
        /// upArray and is reset to 0 whenever a climb starts.
        /// </summary>
        public bool goingUp;
        public int goingUpIndex;
        /// <summary>
        /// Level time in milliseconds when the rat last left a tube into open space. Downward tube
        /// entry is skipped for 200 ms after it, so the rat does not drop straight back in.
        /// </summary>
        public int lastVerticalEndTransporterUsed;

        /// <summary>
        /// The egg holding this rat. processaEggCapture steers the rat back toward it, and the
        /// egg's liveObject counts rats through this field.
        /// </summary>
        public GameObject capturedByObject;
        /// <summary>
        /// Set at random by separaRates. It makes liveRat skip one Walk update so rats bunched in
        /// the same direction drift apart.
        /// </summary>
        public bool delayNextTurn;

        /// <summary>
        /// Two waypoints in pixels, not fixed point, already offset by the object's own pixel
        /// position. Lifts and enemies compare them after multiplying by 256.
        /// </summary>
        public Punt2D[] punt = new Punt2D[2];
        /// <summary>
        /// Fixed-point y the player last stood at, moved up to the highest point reached while
        /// rising. Fall damage and landing volume are measured from it.
        /// </summary>
        public int lastStableY;

        /// <summary>
        /// Consecutive frames a walking rat has been blocked inside an object with no room above.
        /// </summary>
        public int stuck;
        /// <summary>
        /// Fixed-point units per frame for lifts and enemies.
        /// </summary>
        public int speed;
        /// <summary>
        /// Index (0 or 1) of the waypoint a lift or ENEMY2 is heading for. It switches each time
        /// the waypoint is reached.
        /// </summary>
        public int currentPunt;
        /// <summary>
        /// checkSpace treats platforms as one-way: they only block an object moving down onto their
        /// top.
        /// </summary>
        public bool isPlatform;

        /// <summary>
        /// 0 until the switch is used and 1 afterwards, which makes it single-use.
        /// </summary>
        public int switchStatus;
        /// <summary>
        /// The door type that objectActivation removes from the level when this switch is used.
        /// </summary>
        public ObjectType switchObjectType;

        /// <summary>
        /// Read from the object's first property at load time.
        /// </summary>
        public int messageNotify;

        /// <summary>
        /// Remaining kick travel in fixed point. kick stores len &lt;&lt; 12 (16 pixels per unit),
        /// and liveObject slides the stone 8 pixels per frame, so kick(3, ...) gives 12288 units,
        /// six frames and 48 pixels.
        /// </summary>
        public int kickLen;
        public int kickDir;



        // up to a max of 16 pixels
        public int getCharSpeedAbs()
        {
            // The result is a fixed-point horizontal speed from 0 to 768 (3 pixels per frame).
            // With the accelerometer, the axis is multiplied by 6 and clamped to ±1, so a tilt of
            // 0.1 gives 0.6 × 768 = 460 and any tilt of 1/6 or more gives the full 768.
            if(g.cfg.controlMethod==ControlMethod.Accelerometer)
            {
                float x;
                x= g.keyb.accelerometerNormalizedXAxis;
                x*=6;
                if(x> 1) x=1;
                if(x< -1) x=-1;
                return (int)( 3 * 256 * Math.Abs( x) );
            }
            else
            {
                // virtualPad
                Vector2 axis = g.virtualPad.getAxis();
                // Virtual pad values within ±0.1 count as no input. Past that the speed is
                // proportional, so an axis of 0.5 gives 384.
                if( axis.X >=-0.1f && axis.X <=0.1f)
                    return 0;

                return (int) ( 3 * 256 * Math.Abs( axis.X ) );
            }
        }
        /// <summary>
        /// Returns whatever setAnimation reports for the given file.
        /// </summary>
        public bool loadSpriteData(String file)
        {
            return setAnimation(file);
        }

        /// <summary>
        /// Coordinates and sizes are fixed point. Any non-negative direction, including 0, becomes
        /// 1 (facing right).
        /// </summary>
        public void init(int _x, int _y, int _w, int _h, int _dir)
        {
            x = _x;
            y = _y;
            if (_dir < 0) dir = -1;
            else dir = 1;

            // Marks the object as grounded, so controller does not treat it as mid-jump.
            jumpIndex = -1;

            width = _w;
            height = _h;
            staticSprite = -1;
            maleta = null;
            capturedByObject = null;
            grabbed = false;
            goingUp = false;
            lastVerticalEndTransporterUsed = 0;
        }


        // animation sequences
        public void setSeq(Anim _nSeq)
        {
            base.setSeq((int)_nSeq);
        }

        /// <summary>
        /// Casts the base class's integer sequence number back to Anim. Callers compare it with
        /// Anim members.
        /// </summary>
        public Anim getSeq()
        {
            return (Anim)nSeq;
        }

        void setStaticSprite(int ss)
        {
            staticSprite = ss;
        }

        /// <summary>
        /// Parses "px,py" from a property string and adds the offsets, which callers pass as the
        /// object's own pixel position, so file waypoints are relative. For example "0,-40" at
        /// x=108, y=72 gives (108,32). Only the first two comma fields are read. A string with no
        /// comma makes words[1] throw, and a null string throws on Split, so files must supply
        /// these properties.
        /// </summary>
        void getPoint2D(out Punt2D punt, String str, int offX = 0, int offY = 0)
        {
            int px, py;
            String[] words = str.Split(new char[] { ',' });
            px = cpp.atoi(words[0]);
            py = cpp.atoi(words[1]);

            punt = new Punt2D();
            punt.x = px + offX;
            punt.y = py + offY;
        }

        // load object from file
        public bool loadFromFile(KMLReader kml)
        {

            // Reads header/value pairs until an "EOO" token or a non-Ok status from readHeader.
            // Any unrecognised token throws. Property slots that never appear stay null, and only
            // Prop0 to Prop9 can be filled.
            int tokenSize = 0;
            String tokenStr = "";
            String[] propStr = new String[16];
            KMLReaderStatus err;
            bool go = true;
            while (go)
            {
                err = kml.readHeader(out tokenStr, out tokenSize);
                if (err != KMLReaderStatus.Ok) break; // it may happend because we have reach EOF
                switch (tokenStr)
                {
                    case "EOO": go = false; break;
                    case "type": objType = (ObjectType)kml.readInteger(); break;
                    // The position is two whitespace-separated integers in pixels.
                    // objectExtraProcessing later moves them to the bottom-centre anchor used
                    // everywhere else.
                    case "pos": { String[] words = kml.readString().Split(new char[] { '\t', ' ' }); x = cpp.atoi(words[0]); y = cpp.atoi(words[1]); } break;
                    case "Prop0": propStr[0] = kml.readString(); break;
                    case "Prop1": propStr[1] = kml.readString(); break;
                    case "Prop2": propStr[2] = kml.readString(); break;
                    case "Prop3": propStr[3] = kml.readString(); break;
                    case "Prop4": propStr[4] = kml.readString(); break;
                    case "Prop5": propStr[5] = kml.readString(); break;
                    case "Prop6": propStr[6] = kml.readString(); break;
                    case "Prop7": propStr[7] = kml.readString(); break;
                    case "Prop8": propStr[8] = kml.readString(); break;
                    case "Prop9": propStr[9] = kml.readString(); break;
                    default:
                        {
                            throw new System.Exception(String.Format("Error parsing object file: {0}", tokenStr));
                        }
                }
            }

            // Interpretation happens only after every token is read, so property order in the file
            // does not matter.
            return objectExtraProcessing(propStr);
        }
        
        /// <summary>
        /// Turns the raw pixel position and properties into setup according to objType, and always
        /// returns true. Start and end markers configure global state in g rather than this
        /// instance. Types with no case here, such as LIFT2, keep the raw pixel position and
        /// default fields.
        /// </summary>
        bool objectExtraProcessing(String[] propStr)
        {
            switch (objType)
            {
                case ObjectType.PLAYER_START:
                    {
                        // init player
                        x += 8;
                        y += 16;

                        int dir = cpp.atoi(propStr[0]);
                        // Sets up the player, not this object: 3584 units is 14 pixels wide and
                        // 8192 is 32 pixels tall. A non-zero Prop0 faces right.
                        g.krusty.init(x << 8, y << 8, 3584, 8192, dir != 0 ? 1 : -1);

                        // Kept in pixels. checkRatsIn requires the player back near this point to
                        // finish the level.
                        g.levelIniX = x;
                        g.levelIniY = y;
                    }
                    break;

                case ObjectType.RAT_START:
                    {
                        x += 8;
                        y += 16;

                        // Adds a spawn hole. checkRatsOut cycles through the holes in the order
                        // they were loaded.
                        RatHole rh = new RatHole();

                        rh.x = x;
                        rh.y = y;
                        rh.dir = cpp.atoi(propStr[0]) != 0 ? 1 : -1;


                        g.ratHole.Add(rh);

                    }
                    break;

                case ObjectType.RAT_END:
                    {
                        x += 8;
                        y += 16;

                        // liveRat only triggers the exit when a rat's pixel position equals this
                        // point exactly, so the offset here must match the rats' own anchor.
                        g.ratEndHole.x = x;
                        g.ratEndHole.y = y;

                        g.nLevelDucks = cpp.atoi(propStr[0]);
                        // A missing, zero or negative count falls back to 8 rats.
                        if (g.nLevelDucks <= 0) g.nLevelDucks = 8;

                        
                    }
                    break;

                case ObjectType.PEDRA_AGAFABLE:
                    {
                        setupGenericObject16x16(x, y, 0, ObjectType.PEDRA_AGAFABLE);
                    }
                    break;

                case ObjectType.PEDRA_NO_AGAFABLE:
                    {
                        setupGenericObject16x16(x, y, 19, ObjectType.PEDRA_NO_AGAFABLE);
                        canBeGrabbed = false;
                    }
                    break;

                case ObjectType.UL_TUBE: setupGenericObject16x16(x, y, 1, ObjectType.UL_TUBE); break;
                case ObjectType.UR_TUBE: setupGenericObject16x16(x, y, 2, ObjectType.UR_TUBE); break;
                case ObjectType.DL_TUBE: setupGenericObject16x16(x, y, 3, ObjectType.DL_TUBE); break;
                case ObjectType.DR_TUBE: setupGenericObject16x16(x, y, 4, ObjectType.DR_TUBE); break;

                case ObjectType.VERTICAL_TUBE: setupGenericObject16x16(x, y, 17, ObjectType.VERTICAL_TUBE); break;
                case ObjectType.HORIZONTAL_TUBE: setupGenericObject16x16(x, y, 18, ObjectType.HORIZONTAL_TUBE); break;

                case ObjectType.THROW_UP: setupGenericObject16x16(x, y, 6, ObjectType.THROW_UP); break;
                case ObjectType.THROW_RIGHT: setupGenericObject16x16(x, y, 7, ObjectType.THROW_RIGHT); break;
                case ObjectType.THROW_DOWN: setupGenericObject16x16(x, y, 8, ObjectType.THROW_DOWN); break;
                case ObjectType.THROW_LEFT: setupGenericObject16x16(x, y, 9, ObjectType.THROW_LEFT); break;

                case ObjectType.BOMB:
                    {
                        // Starts in Fall, which liveObject treats as idle. Only Walk or jump, set
                        // when the player activates it, run the countdown.
                        setupGenericObject16x16(x, y, 10, ObjectType.BOMB);
                        setStaticSprite(-1);
                        setSeq(Anim.Fall);
                    }
                    break;

                case ObjectType.CARGOL:
                    {
                        setupGenericObject16x16(x, y, 20, ObjectType.CARGOL);
                        canBeGrabbed = false;
                        // Being a ghost, it never blocks movement. grabMoney collects it instead.
                        isGhost = true;
                    }
                    break;

                case ObjectType.EGG:
                    {
                        setupGenericObject16x16(x, y, 24, ObjectType.EGG);
                        // canBeGrabbed stays true from the generic setup, but isGhost makes the
                        // grab test reject it, so the player cannot carry an egg.
                        isGhost = true;
                    }
                    break;

                case ObjectType.NOTIFY:
                    {
                        // An invisible trigger 32 pixels wide and 8 tall that does not block
                        // movement.
                        setupGenericInvisibleObject(x, y, ObjectType.NOTIFY, 32, 8);
                        messageNotify = cpp.atoi(propStr[0]);
                        isGhost = true;
                    }
                    break;

                case ObjectType.SWITCH:
                    {
                        // The first property is a point relative to the switch.
                        getPoint2D(out punt[0], propStr[0], x, y);
                        setupGenericInvisibleObject(x, y, ObjectType.SWITCH, 32, 8);
                    }
                    break;

                case ObjectType.SHOP:
                    {
                        setupGenericInvisibleObject(x, y, ObjectType.SHOP, 32, 8);
                    }
                    break;

                case ObjectType.TELEPORT:
                    {
                        // punt[0] is the destination in pixels. objectActivation turns it into
                        // fixed point for the teleport.
                        getPoint2D(out punt[0], propStr[0], x, y);
                        setupGenericInvisibleObject(x, y, ObjectType.TELEPORT, 32, 16);
                    }
                    break;

                case ObjectType.ENEMY1:
                    {
                        x += 8;
                        // 16 by 32 pixels, anchored at the bottom centre. It patrols horizontally
                        // between the x of the two waypoints and uses the player's animation set.
                        y += 32;
                        for (int j = 0; j < 2; j++)
                        {
                            getPoint2D(out punt[j], propStr[j], x, y);
                        }

                        init(x << 8, y << 8, 16 * 256, 32 * 256, 1);
                        attachMSP(g.krustyAnimation);
                        setSeq(Anim.Walk);


                        isGhost = true;
                        deadly = true;

                        // Prop2 is the speed. Prop3 non-zero starts the enemy moving right.
                        speed = gt.stringToPixPerFrame(propStr[2], 50);
                        dir = cpp.atoi(propStr[3]) != 0 ? 1 : -1;
                    }
                    break;

                case ObjectType.ENEMY2:
                    {
                        x += 8;
                        y += 8;
                        for (int j = 0; j < 2; j++)
                        {
                            getPoint2D(out punt[j], propStr[j], x, y);
                        }

                        // 16 pixels square. liveObject shuttles it vertically between the y of the
                        // two waypoints, ignoring collision.
                        init(x << 8, y << 8, 16 * 256, 16 * 256, 1);
                        attachMSP(g.objects1Anim);
                        setSeq(Anim.Walk);


                        isGhost = true;
                        deadly = true;

                        speed = gt.stringToPixPerFrame(propStr[2], 50);
                    }
                    break;

                case ObjectType.DOOR_BLUE:
                case ObjectType.DOOR_RED:
                case ObjectType.DOOR_GREEN:
                    {
                        x += 8;
                        y += 48;
                        // Doors are solid 16 by 48 blocks with no animation set. Each colour draws
                        // a fixed sprite, and a switch removes every door of one colour.
                        init(x << 8, y << 8, 16 * 256, 48 * 256, 1);
                        attachMSP(null);

                        if (objType == ObjectType.DOOR_BLUE)
                            setStaticSprite(13+1);
                        else if (objType == ObjectType.DOOR_RED)
                            setStaticSprite(14+1);
                        else
                            setStaticSprite(15+1);

                    }
                    break;

                case ObjectType.LIFT1:
                    {
                        x += 16;
                        y += 8;

                        for (int j = 0; j < 2; j++)
                        {
                            getPoint2D(out punt[j], propStr[j], x, y);
                        }

                        // A 32 by 8 platform moving vertically between the waypoints' y.
                        // isPlatform lets objects stand on it while still passing up through it.
                        init(x << 8, y << 8, 32 * 256, 8 * 256, 1);
                        attachMSP(gt.getObjectsMSP());
                        setStaticSprite(4+1);

                        speed = gt.stringToPixPerFrame(propStr[2], 50);
                        currentPunt = 0;
                        isPlatform = true;
                    }
                    break;

            }
            return true;
        }




         /// <summary>
         /// Draws the object relative to the camera. The sprite comes from staticSprite when one is
         /// set, otherwise from the current animation frame.
         /// </summary>
         public void render()
        {

            int spriteToDraw;
            float layerDepth=10;
            Color drawColor = Color.White;
            if (teleportMode == true)
            {
               return;
            }

            // some sprites not use the sequence animation, they are static 
            if (staticSprite != -1)
            {
                spriteToDraw = staticSprite;
            }
            else
            {
                spriteToDraw = getMacroSpriteIndex();
            }


            // Shifts fixed point down to pixels before subtracting the camera position, which is
            // already in pixels.
            int x = this.x >> 8;
            int y = this.y >> 8;
            x -= (int) g.cameraPos.X;
            y -= (int) g.cameraPos.Y;


            // checks
            if(objType == ObjectType.ENEMY1 || objType == ObjectType.ENEMY2)
            {
                int r;
                // r follows a triangle wave over a 512 ms cycle: at 0 ms it is 255, at 128 ms 127,
                // at 256 ms 1. The green and blue channels pulse with it, so enemies throb between
                // red and white.
                r= g.tordeNoTime.totalMilis%(512); 
                r = -255 + r;
                if(r<0)
                {
                    r=-r;
                }

                drawColor = new Color( 255, (byte)(r), (byte) (r) );
            }

            if( this == g.krusty && tempsInvulnerable > 0)
            {
                drawColor = Color.White;

                // Above 30 frames left, the player is swapped for translucent black on 3 of every
                // 8 frames. In the last 30 frames it is 2 of every 4, so the flashing speeds up
                // just before protection ends.
                if (tempsInvulnerable > 30)
                {
                    if ((tempsInvulnerable & 7) < 3)
                    {
                        drawColor = new Color(0, 0, 0, 128);
                    }
                }
                else
                {
                   if ((tempsInvulnerable & 3) < 2)
                   {
                       drawColor = new Color(0, 0, 0, 128);
                   }
                }
            }


            bool flipX = dir == -1;
            g.mspMan.render(g.gameSpriteBatch, animation, spriteToDraw, x, y, layerDepth, flipX, drawColor, 1f);

        }

        /// <summary>
        /// Records the position before this frame's movement, so later checks can tell which tile
        /// boundaries were crossed and blocked tube travel can be undone.
        /// </summary>
        void saveOldPosition()
        {
            oldX = x;
            oldY = y;
        }

        // check surrounding space at x,y;
      bool checkSpace(int x, int y, int w, int h, int dx=0, int dy=0)
      {
         // Returns true when a box at (x, y) would be free. The map test uses the object's own
         // width and height and the saved old position, while the object test uses the w and h
         // arguments; every caller passes width and height for both. dx and dy only matter for
         // platforms.
         bool tilesFree;
         int x1, x2, y1, y2;

        x1 = x - (w >> 1);
        x2 = x + (w >> 1);
        y1 = y - h;
        y2 = y - 1;


            tilesFree = g.map.checkSpace(x, y, width, height, oldX, oldY);
            if (!tilesFree) return false;

         // next we need to check collision width other objects
            for(int j = 0; j < g.gameObjectList.Count(); j++)
            {
                
                // Ghosts and the object itself never block.
                if(g.gameObjectList[j].isGhost == true) continue;
                if(g.gameObjectList[j]==this) continue;         

                // bombs and lifts only block the game char
                if(this!=g.krusty)
                {
                    // Only the player is blocked by bombs and lifts. Rats, enemies and stones pass
                    // through them.
                    if(g.gameObjectList[j].objType==ObjectType.BOMB) continue;
                    if(g.gameObjectList[j].objType==ObjectType.LIFT1) continue;
                }

                int bx1, bx2, by1, by2;
                bx1 = g.gameObjectList[j].x - (g.gameObjectList[j].width >> 1);
                bx2 = g.gameObjectList[j].x + (g.gameObjectList[j].width >> 1);
                by1 = g.gameObjectList[j].y - g.gameObjectList[j].height;
                by2 = g.gameObjectList[j].y - 1;

                // Boxes that only touch edges do not overlap, because each comparison uses >= or
                // <=.
                if (bx1 >= x2) continue;
                if (bx2 <= x1) continue;
                if (by1 >= y2) continue;
                if (by2 <= y1) continue;

                if( g.gameObjectList[j].isPlatform==false)
                    return false;
                else
                {
                    // the definition of platform
                    //   it blocks the movement
                    //   until the character is no going down
                    //   and the player is over
                    // 

                    if (dy < 0) continue; // player is on top

                    // dist is how far the candidate bottom reaches below the platform top. It only
                    // blocks when that is under twice the platform's speed plus dy, so an object
                    // landing from above stops on top, while one already deeply inside, for
                    // example after walking in from the side, is not held. With speed 128 and dy
                    // 2048, any dist from 1 to 2303 blocks.
                    int dist = y2 - by1;
                    if( dist > 0 && dist < g.gameObjectList[j].speed*2 + dy)
                    {
                        // the player comes from top

                        return false;

                    }


                }

            }

         return true;
      }

      void adjustXY()
      {
              // Cancels drift of one unit either side of a pixel boundary left by the halving in
              // tryToMove. For example 0x1201 becomes 0x1200 and 0x12FF becomes 0x1300.
              if ((x & 255) == 1) --x;
              if ((x & 255) == 255) ++x;
              if ((y & 255) == 1) --y;
              if ((y & 255) == 255) ++y;
      }

      /// <summary>
      /// Stay and borde both count as standing still for walking, landing and the level-end check.
      /// </summary>
      bool isResting()
      {
          if (nSeq == (int)Anim.Stay ) return true;
          if (nSeq == (int)Anim.borde) return true;
          return false;
      }



      // 'dontMove' lets the function act as a bypass, saving us some computation
      int tryToMove(int dx, int dy) { return tryToMove(dx, dy, false); }
      /// <summary>
      /// Returns 1 and moves by the full (dx, dy) when that fits. Otherwise it returns 0, but still
      /// moves as far as it can by trying halved steps from a working position and keeping each one
      /// that fits. Callers treat 0 as blocked even if some distance was covered. With dontMove set
      /// it only probes, and x and y are left unchanged.
      /// </summary>
      int tryToMove(int dx, int dy, bool dontMove)
      {
            int dxt=0, dyt=0, lx=x, ly=y;
            // break it up into manageable segments
             bool b = checkSpace(x + dx, y + dy,width, height, dx, dy);
             if (b == true )
             {
                 if (dontMove == false)
                 {
                     x += dx;
                     y += dy;
                     adjustXY();
                 }

                    return 1;

             }

             while(true)
             {
                    dx = dx >> 1;
                    dy = dy >> 1;

                    // After halving, a positive step stops at 0 and a negative one at -1 (an
                    // arithmetic shift never reaches 0), so the loop ends when both components can
                    // shrink no further. The smallest steps actually tried are 1 and -2.
                    if(dx == (dx >> 1) && dy == (dy >> 1)) break;
                
                    b = checkSpace(lx + dx, ly + dy, width, height, dx, dy);
                    if(b==true) 
                    {
                        lx += dx;
                        ly += dy;
                    }
                    dxt = dx;
                    dyt = dy;
             }

             // try one more time

            b=checkSpace(lx + dxt, ly + dyt, width, height, 0, 0);
            if(b) 
            {
                lx+=dxt;
                ly+=dyt;
            }
             
            if(dontMove==false)
            {         
                x=lx;
                y=ly;
                adjustXY();
            }
            return 0;
        }

      //  Character Anim.Stay   while walking, to rest sequence of Anim.Stay  
       void setRestSeq()
       {                               
           // Probes a third of the width ahead in the facing direction. Both probes look only 16
           // units (1/16 pixel) below the feet.
           int x1=width/3; // character width/3 
           if(dir==-1) x1 = -x1;


           // check bottom of the square who just occupy des character feets
           int sw = tryToMove(0,16, true);
           // Nothing directly underfoot: stand still here and let the later ground check start the
           // fall.
           if(sw!=0)
           {
               setSeq(Anim.Stay);
               return;
           }


            // Ground under the feet but not under the front third means the character stands at an
            // edge. A borde animation already playing keeps running; otherwise it resets to Stay.
            sw = tryToMove(x1,16, true);
            if (sw != 0)
            {
                if(getSeq() == Anim.borde)
                {
                    avancaSeq(MILIS_PER_FRAME);
                    return;
                }

                setSeq(Anim.Stay);
                casiCaicCount=0;
                return;
            }

            // rest sequence :)
            setSeq(Anim.Stay);
        }

        // 
        bool isOverMe(GameObject other)
        {
            // True when the two boxes overlap horizontally and the other object's feet are within
            // one pixel (256 units) of this object's top. A lift uses it to decide whether to
            // carry the player.
            int ox1 = x - width / 2;
            int ox2 = x + width / 2;
            int dx1 = other.x - other.width / 2;
            int dx2 = other.x + other.width / 2;
            // X coord maches
            if (ox1 >= dx2) return false;
            if (ox2 <= dx1) return false;

            // Y distance is right
            int dy = other.y - (y - height);
            if ( Math.Abs(dy) < 256) return true;

            return false;

        }


        /// <summary>
        /// Updates one non-player object for a frame. It returns false only when a bomb explodes or
        /// an egg has captured every rat, and true otherwise.
        /// </summary>
        public bool liveObject()
        {
            int oldx, oldy, sw, z;

            if(objType == ObjectType.PEDRA_NO_AGAFABLE)
            {
                int bac_x, bac_y;
                bac_x = x;
                bac_y = y;

                // The stone falls 8 pixels per frame while nothing lies 1/16 pixel below it.
                // Landing plays the stone sound once, on the switch of jumpIndex from 1 to 0. A
                // fall also cancels any kick in progress.
                sw = tryToMove(0,16, true);
                if(sw==1)
                {
                    jumpIndex = 1;
                    y += 8*256;
                    kickLen = 0;
                }
                else
                {  
                   if(jumpIndex == 1)
                   {
                       Sound.playSfx(g.sfx.soundStone1, 1f);
                   }
                   
                   jumpIndex = 0;
                }

                if(kickLen!=0)
                {
                    if(kickDir<0)
                        x -= 8*256;
                    else
                        x += 8*256;

                    kickLen-=8*256;

                    // If the kicked slide (plus any fall this frame) ends inside something, the
                    // whole frame's move is undone and the kick stops.
                    if (checkSpace(x, y, width, height, 0, 0) == false)
                    {
                        x=bac_x;
                        y=bac_y;
                        kickLen=0;
                    }
                }

                return true;
            }

            if(objType == ObjectType.LIFT1)
            {
                // first we have to detect if there is something in the top of us
                //   if there is softly move it
                onPlatformList.Clear();
                oldx=x; oldy=y;

                if(isOverMe(g.krusty))
                {
                    onPlatformList.Add(g.krusty);
                }


                // Heads toward the current waypoint, clamps to it on arrival and then targets the
                // other one. For example, with waypoints at y=40 and y=100 pixels and speed 256,
                // the lift takes 60 frames for each leg.
                if(y>punt[currentPunt].y*256)
                {
                    y-=speed;
                    if(y <= punt[currentPunt].y*256)
                    {
                        y = punt[currentPunt].y*256;
                        currentPunt++;
                        if(currentPunt==2) currentPunt=0;
                    }
                }
                else
                {
                    y+=speed;
                    if(y >= punt[currentPunt].y*256)
                    {
                        y = punt[currentPunt].y*256;
                        currentPunt++;
                        if(currentPunt==2)
                            currentPunt=0;
                    }
                }
            
                for(z=0;z<onPlatformList.Count();z++)
                {
                    // Moves riders directly by the lift's own displacement with no collision test,
                    // and marks them as on a platform.
                    onPlatformList[z].x += (x - oldx);
                    onPlatformList[z].y += (y - oldy);
                    onPlatformList[z].onPlatform = true;
                }
                
                return true;
            }
            
            if(objType == ObjectType.BOMB)
            {
                avancaSeq(MILIS_PER_FRAME);
                // After a grab or drop (Stay), the bomb returns to idle Fall when that animation
                // ends.
                if(nSeq==(int)Anim.Stay && endSeq())
                {
                    setSeq(Anim.Fall);
                }
                if(nSeq==(int)Anim.Walk || nSeq==(int)Anim.jump)
                {
                    // Bit 256 of the current frame's flags marks a countdown tick.
                    if ( (getAnimationFlags() & 256)!=0)
                    {
                        Sound.playSfx(g.sfx.soundBombCountdown, 1f);
                    }
                    if(endSeq())
                    {
                        // Explodes at the bomb's 8-pixel tile coordinates (>> 11). Returning false
                        // takes the bomb out of play.
                        Explosion.addTileFromBombExplosion(x>>11,y>>11);
                        g.nBombsExplodedThisLevel++;
                        Sound.playSfx(g.sfx.soundExplosion1, 1f);
                        return false;
                    }
                }
                return true;
            }


            if(objType == ObjectType.ENEMY1)
            {
                avancaSeq(MILIS_PER_FRAME);
                int sp;

                
                if(dir > 0) sp=speed;
                else sp=-speed;

                int result;

                // A blocked step reverses direction. Being outside both waypoints' x forces the
                // enemy back toward the range, whatever order the waypoints are in.
                result = tryToMove(sp, 0);
                if(result == 0)
                {
                    dir = -dir;
                }

 
                if(x < punt[0].x*256  && x< punt[1].x*256)
                {
                    dir = 1;
                }
                
                if(x > punt[0].x*256 && x > punt[1].x*256)
                {
                    dir = -1;
                }

                return true;
            }

            if(objType == ObjectType.ENEMY2)
            {
                avancaSeq(MILIS_PER_FRAME);
                // The same waypoint shuttle as the lift, with no riders and no collision test.
                oldx=x; oldy=y;
                
              

                if ( y>punt[currentPunt].y*256)
                {
                    y-=speed;
                    if(y <= punt[currentPunt].y*256)
                    {
                        y = punt[currentPunt].y*256;
                        currentPunt++;
                        if(currentPunt==2) currentPunt=0;
                    }
                }
                else
                {
                    y+=speed;
                    if(y >= punt[currentPunt].y*256)
                    {
                        y = punt[currentPunt].y*256;
                        currentPunt++;
                        if(currentPunt==2) 
                            currentPunt=0;
                    }
                }

                return true;
            }
            
            // Eggs only judge captures once every rat has spawned.
            if(objType == ObjectType.EGG && g.allRatsOut==true)
            {
                int  counter = 0;
                int counter2 = 0;
                for(z = 0; z < g.duckList.Count(); z++)
                {
                    // counter counts rats held by this egg and counter2 rats held by any other
                    // egg.
                    if(g.duckList[z].capturedByObject == this) counter++;
                    if(g.duckList[z].capturedByObject != this) 
                        if(g.duckList[z].capturedByObject!=null)
                            counter2++;
                    
                }

                // This egg holds every rat (also true when g.duckList is empty), so it is removed,
                // leaving its maleta in the level if it has one.
                if(counter == g.duckList.Count)
                {
                    // An egg holds no object unless one was given to it.
                    if(maleta != null)
                        g.gameObjectList.Add(maleta);
                    return false;
                }

                // When rats are split between this egg and another, every capture in the level is
                // released.
                if(counter>0 && counter2>0)
                {
                    foreach(GameObject d in g.duckList)
                    {
                        d.capturedByObject =null;
                    }
                    
                    return true;
                }
                
            }



            return true;
            
        }




        /// <summary>
        /// Picks the sprite in the same way render does.
        /// </summary>
        public int getSprite()
        {
            // some sprites not use the sequence animation, they are static 
            if (staticSprite != -1)
            {
                return staticSprite;
            }
            else
            {
                return getMacroSpriteIndex();
            }


        }

        ///////////////////////////////////////////////////////////
        static void checkRatsOut()
        {
          // Spawns at most one rat per call from the next hole in turn. currentHole wraps before
          // use, so incrementing it at the end never indexes past the list.
          if (g.currentHole >= g.ratHole.Count())
              g.currentHole = 0;

          // allRatsOut becomes true once the level's full count has spawned. It enables egg
          // handling.
          if (g.ratsOut >= g.nLevelDucks)
          {
              g.allRatsOut = true;
              return;
          }

          if (g.ratHole.Count() == 0)
              return;

          // One rat is due per second of level time, or one per 500 ms when the level has more
          // than 25. For example, with 8 rats at 3500 ms, ratsDue is 3, so a rat spawns while
          // fewer than 3 are out.
          int ratsDue;
          ratsDue = g.currentLevelMilis;
          if( g.nLevelDucks > 25)
          {
              ratsDue /= 500;
          }
          else
          {
              ratsDue /= 1000;
          }

          if(ratsDue <= g.ratsOut) return;

          if(g.ratsOut >= MAX_RATS) return;  // something has gone very very wrong, so put an imposible condition to halt the level

          int i;
          i = g.currentHole;


          GameObject newRat = new GameObject();
          // The hole position is in pixels. New rats are 16 pixels square and face the hole's
          // direction.
          newRat.init(g.ratHole[i].x << 8, g.ratHole[i].y << 8, 16 * 256, 16 * 256, g.ratHole[i].dir);
          newRat.setAnimation(g.ratAnimation);
          newRat.setSeq(Anim.duckAppear);

          g.duckList.Add(newRat);
          g.ratsOut++;

          // select a new one for the next mice dislodge
          g.currentHole++;
        }

        static void checkRatsIn()
        {
            // Ends the level when at least one rat has spawned, g.duckList is empty, and the
            // player is resting within 10 pixels horizontally and 2 vertically of the start point.
            if (g.endingLevel)
                return;

            if (g.ratsOut <= 0)
            {
                return;
            }

            if(g.duckList.Count() > 0)
            {
                // not all done for the MC to check for ending
                return;
            }


            int chx, chy;
            chx = (g.krusty.x >> 8) - g.levelIniX;
            if (chx < 0) chx = -chx;
            chy = (g.krusty.y >> 8) - g.levelIniY;
            if (chy < 0) chy = -chy;

            if (chy > 2)
                return;

            if (chx > 10)
                return;

            if (g.krusty.isResting() == false)
                return;


            // Turns the player to face right for the ending.
            g.krusty.dir = 1;

            g.endingLevel = true;
            g.fadeout = 0;

            // Levels are numbered world × 8 + sublevel, and progress only ever increases. For
            // world 2, sublevel 3 the index is 19, so beatenLevels is raised to 20 if it was 19 or
            // less.
            if (g.progress.beatenLevels <= g.currentWorld * 8 + g.currentSubLevel)
                g.progress.beatenLevels = g.currentWorld * 8 + g.currentSubLevel + 1;
        }


        static void separaRates()
        {
            // Looks at each pair of rats walking the same way whose positions differ by at most 16
            // pixels in total of x and y distance.
            for (int i = 0; i < g.duckList.Count(); i++)
            {
                for (int j = i + 1; j < g.duckList.Count(); j++)
                {
                    if (g.duckList[j].dir != g.duckList[i].dir)
                        continue;

                    int distance;
                    distance = cpp.abs(g.duckList[i].x - g.duckList[j].x) + cpp.abs(g.duckList[i].y - g.duckList[j].y);
                    if (distance > 16 * 256) continue;


                    // t ends up as the rat further back in the walking direction: for rats moving
                    // left, the one with larger x; for rats moving right, the one with smaller x.
                    int t = i;

                    if (g.duckList[i].dir < 0 && g.duckList[i].x < g.duckList[j].x)
                        t = j;
                    if (g.duckList[i].dir > 0 && g.duckList[i].x > g.duckList[j].x)
                        t = j;

                    // Each such pair delays the trailing rat with probability rng/128 per frame,
                    // 4/128 by default. Two specific level numbers use 1/128.
                    int rng = 4;
                    if (g.currentLevel == 42 || g.currentLevel==55)
                        rng = 1;

                    if ((g.random.getInt() & 127) < rng )
                    {
                        g.duckList[t].delayNextTurn = true;
                    }
                }
            }
        }

        /// <summary>
        /// While a rat is in a tube, redraws each tube tile overlapping its box, using a source
        /// cell shifted from the tile's own cell. The 2-bit value read from HORIZONTAL_RAT_PASSAGE
        /// chooses the shift.
        /// </summary>
        public void fixTransportRender()
        {
            List<TileListItem> list = new List<TileListItem>();


            if (nSeq != (int)Anim.Transport)
                return;


            list = g.map.getTileList(x - width / 2, y - height, width, height, false);
            for (int i = 0; i < list.Count(); i++)
            {
                int ptx,pty;
                TileLayer layer = g.map.layerList[list[i].nLayer];
                ptx = list[i].posX;
                pty = list[i].posY;


                uint tubeKind = layer.getTileProperty(ptx, pty, (int)TileProp.HORIZONTAL_RAT_PASSAGE, 2); // tube property
                if (tubeKind != 0)
                {
                    TileData td;
                    // get the tile. take care, maybe there is not tile
                    td = layer.getTileAt(ptx, pty);
                    // bmpID 255 marks an empty cell, which has nothing to redraw.
                    if (td.bmpID != 255)
                    {
                        int x1, y1;

                        // The tile index holds the column in its low byte and the row in its high
                        // byte. Both are turned into pixel offsets in the tileset.
                        x1 = ((td.index & 0xFF) << 3);
                        y1 = ((td.index >> 8) << 3);

                        // Value 1 snaps the column to a 16-pixel block and moves 16 pixels right,
                        // or 24 for the tile in the rat's own 8-pixel column. Value 2 moves 16
                        // right and uses the block's top row, or its lower row for the tile just
                        // above the rat's feet row. Value 3 moves 16 right.
                        if (tubeKind == 1)
                        {
                            int x2 = x >> 11;
                            if (ptx != x2)
                            {
                                x1 = (x1 & ~15) + 16;
                            }
                            else
                            {
                                x1 = (x1 & ~15) + 24;
                            }

                        }
                        else if(tubeKind==2)
                        {
                            x1 += 16;
                            int y2 = y >> 11;
                            if (pty != y2-1)
                            {
                                y1 &= ~15;
                            }
                            else
                            {
                                y1 = (y1 & ~15) + 8;
                            }
                        }
                        else
                        {
                            x1 += 16;
                        }



                        Vector2 v;
                        v = g.game.gameToScreen(new Vector2(ptx*8, pty*8), true);

                        // Tileset cells sit 10 pixels apart with a 1-pixel border, so an 8-pixel
                        // offset of 24 (column 3) maps to source x 31.
                        g.gameSpriteBatch.Draw(g.map.bmpList[td.bmpID].tex,
                            new Rectangle((int)v.X, (int)v.Y, 8, 8),
                            new Rectangle(
                             (x1/8)*10+1,
                             (y1/8)*10+1,
                            8,8)
                        ,
                            Color.White);
                    }

                }
            }



        }


        /// <summary>
        /// Checks for launcher tiles around the rat and starts flight if one fires. It returns the
        /// flight direction (1 right, 3 left, 0 up), or -1 if nothing fires. Each launcher must
        /// show two tiles with the property, which is what comptaDisparadors returns for a complete
        /// piece.
        /// </summary>
        int checkDisparadorRates(bool justLanded)
        {
            List<TileListItem> list = new List<TileListItem>();
            int j;
            
            // we check the square centered in the port of the rat...
            list = g.map.getTileList(x - 9 * 256, y - 16 * 256, 256, 16 * 256, false);
            // The right launcher is searched in a 1-pixel-wide, 16-pixel-tall column just outside
            // the rat's left side.
            j = comptaDisparadors(list,TileProp.LAUNCH_RIGHT);
            if (j == 2)
            {
                bool b = false;
                // Vertical motion only fires when it crosses an 8-pixel row and the rat's vertical
                // centre, rounded to the nearest row, lies on an odd row. Any horizontal motion
                // fires at once.
                if(y!=oldY)
                {
                    // vertical movement, do more testing
                    if(y>>11 != oldY>>11 || y-1 >>11 != oldY>>11 || y+1 >>11 != oldY>>11)
                    {
                        j = y - height / 2;  // platform height
                        j = j + 1024;
                        j = j >> 11;
                        
                        if( (j&1)==1)
                            b=true;

                    }


                }

                if(x!=oldX)
                {
                    b = true;
                }
               
                if(b==true)
                {

                    // sync tile positions
                    y = (y + 1024) & ~(0x7ff);
                    x = (x + 1024) & ~(0x7ff);

                    flyDir = 1;
                    dir = 1;
                    setSeq(Anim.Fly);
                    return flyDir;
                }
            }

            // The left launcher is searched in the column at the rat's right edge, with the same
            // trigger rules as the right launcher.
            list = g.map.getTileList(x + 8*256, y - 16*256, 256, 16*256, false);
            j = comptaDisparadors(list,TileProp.LAUNCH_LEFT);
            if (j == 2) // there are both piece of tile
            {
                bool b = false;
                if(y!=oldY)
                {
                    // vertical movement, do more testing
                    if(y>>11 != oldY>>11 || y+1 >>11 != oldY>>11 || y-1 >>11 != oldY>>11)
                    {
                        j = y - height / 2;  // platform height;; center height
                        j = j + 1024;
                        j = j >> 11;
                        
                        if( (j&1)==1)
                            b=true;

                    }


                }

                if(x!=oldX)
                {
                    b = true;
                }

                if(b==true) 
                {
                    // sync tile positions
                    y=(y + 1024) & ~0x7ff;
                    x=(x + 1024) & ~0x7ff;

                    flyDir=3;
                    dir=-1;
                    setSeq(Anim.Fly);
                    return flyDir;
                }
            }

            // The up launcher is searched in a strip from 4 pixels left to 5 pixels right of
            // centre, covering 4 pixels below the feet.
            list = g.map.getTileList(x - 1024, y, 9*256, 1024, false);
            j = comptaDisparadors(list, TileProp.LAUNCH_UP);
            if(j==2)
            {
                bool b = false;
                if(x!=oldX)
                {

                    // Fires when horizontal movement crosses an 8-pixel column boundary this
                    // frame. Moving left tests x - 1, so a rat arriving exactly on a boundary
                    // counts.
                    if(x < oldX)
                    {
                        // move to left
                        if(x-1>>11 != oldX-1>>11)
                        {
                            b=true;
                        }
                    }
                    else
                    {
                        // move to right
                        if(x>>11 != oldX>>11)
                        {
                            b=true;
                        }
                    }

                }

                // A rat that has just landed fires only when it lands at a different x from the
                // last up launch, so one that falls straight back is not relaunched.
                if(justLanded)
                {
                    if(lastFlyLauncherX != x)
                    {
                        b = true;
                    }
                }

                if(b == true)
                {
                    // sync horizontal  tile position
                    x = (x + 1024) & ~0x7ff;
                    lastFlyLauncherX = x;
                    flyDir = 0;
                    setSeq((Anim.Fly));
                    return flyDir;
                }
            }
            else if (nSeq == (int)Anim.Walk)
            {
                // Walking off every up launcher clears the memory, so the same launcher can fire
                // again later.
                lastFlyLauncherX =-1;
            }

            return -1;
        }


        /// <summary>
        /// Order matters: spawning updates ratsOut and allRatsOut before completion is checked, and
        /// spacing flags the rats for their next update.
        /// </summary>
        static public void checkRatsGlobalProcess()
        {
            checkRatsOut();
            checkRatsIn();
            separaRates();
        }


        bool stuckInsideObject(bool dontProcessTubes)
        {

            List<GameObject> gameObjectList;
            // Only the first non-ghost object found decides the result. When dontProcessTubes is
            // set and that object is a tube, the result is false even if other solid objects
            // overlap.
            gameObjectList = gt.getObjectListAt(x-width/2, y-height, x+width/2, y);
                                                     
            for(int i = 0; i < gameObjectList.Count(); i++)
            {
                if(gameObjectList[i].isGhost==false)
                {
                    // tube seem as solids
                    if(dontProcessTubes && isTube(gameObjectList[i]))
                    {
                        return false;
                    }

                    return true;

                }
            }

            return false;
        }
        /// <summary>
        /// Counts tiles whose property bits at tileProp, nBits wide, are all set; the callers
        /// treat 2 as a complete two-tile piece.
        /// </summary>
        int comptaDisparadors(List<TileListItem> list, TileProp tileProp, int nBits = 1)
        {
            // A tile counts only when every one of its nBits property bits is set: the mask is 1
            // for one bit and 3 for two.
            int n = 0;
            for (int i = 0; i < list.Count(); i++)
            {
                uint prop;
                int mask=(1<<nBits)-1;
                prop = g.map.layerList[list[i].nLayer].getTileProperty(list[i].posX, list[i].posY, (int)tileProp, nBits);
                if (prop == mask )
                {
                    n++;
                }
            }

            return n;
        }

 
        int transportadorHelper(List<TileListItem> tileList, int direction)
        {
            // direction is 0 up, 1 right, 2 down, 3 left. For vertical directions the counts are
            // swapped, so n1 always counts passage along the direction of travel and n2 passage
            // across it.
            int  n1 = comptaDisparadors(tileList, TileProp.HORIZONTAL_RAT_PASSAGE);
            int  n2 = comptaDisparadors(tileList, TileProp.VERTICAL_RAT_PASSAGE);
            if (direction == 0 || direction == 2)
            {
                int n3 = n1;
                n1 = n2;
                n2 = n3;
            }

            // Entry needs two along-axis passage tiles, and either no full cross passage or one of
            // the two elbow properties that directionArray lists for this direction. The rat is
            // then snapped to the 8-pixel grid and switched to Transport.
            if (n1 == 2)
            {
                int ok = 0;
                if (n2 != 2)
                {
                    ok = 1;
                }
                else
                {
                    int n3 = comptaDisparadors(tileList, directionArray[direction * 2]);
                    if (n3 == 2)
                    {
                        ok = 1;
                    }
                    else
                    {
                        int n4 = comptaDisparadors(tileList, directionArray[direction * 2 + 1]);
                        if (n4 == 2)
                        {
                            ok = 1;
                        }
                    }
                }

                if (ok!=0)
                {
                    transportDir = direction;
                    x = (x + 1024) & ~(0x7ff);
                    y = (y + 1024) & ~(0x7ff);
                    setSeq(Anim.Transport);
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// The argument is the launch result: -1 means not launched, odd means a horizontal launch.
        /// Tube entries are tried right/left while walking or flying sideways, down from above, and
        /// up out of a tube below. True when the creature entered one.
        /// </summary>
        bool checkTransportadorRates(int acabatDeDisparar)
        {
            // Tube entry is tried in up to three directions: sideways, down and up.
            int entered = 0;
            List<TileListItem> tileList = new List<TileListItem>();
            // mirar tubos horizontals
            if (acabatDeDisparar == -1 || (acabatDeDisparar & 1) == 1)
            {
                if (getSeq() == Anim.Walk || (getSeq() == Anim.Fly && ((flyDir & 1) == 1)))
                {
                    if (dir > 0)
                    {
                        // Moving right probes a 2-pixel strip just past the right edge. Moving
                        // left probes a 1-pixel strip just past the left edge.
                        tileList = g.map.getTileList(x + width / 2, y - height, 512, height, false);
                        entered |= transportadorHelper(tileList, 1);
                    }
                    else if (dir < 0)
                    {                        
                        tileList = g.map.getTileList(x - width / 2 - 256-1, y - height, 256, height, false);
                        entered |= transportadorHelper(tileList, 3);
                    }
                }
            }

            // mirar tubos verticals
            if(acabatDeDisparar==-1 && (acabatDeDisparar&1)!=0)
            {
                if( lastVerticalEndTransporterUsed < g.currentLevelMilis-200)
                {
                    tileList = g.map.getTileList(x-16, y, 32, 256, false);
                    entered |= transportadorHelper(tileList, 2);
                }
            }

            // mirar tube0 rat sortida
            tileList = g.map.getTileList(x - 16, y - height-256, 32, 256, false);
            entered |= transportadorHelper(tileList, 0);

            

            return entered != 0;
        }


        /// <summary>
        /// Moves a rat one tile along transportDir each frame, reverses it at obstacles, turns it
        /// at elbows and drops it out when the tube ends.
        /// </summary>
        void processaTransportRata()
        {
            List<GameObject> tileObjectList = new List<GameObject>();
            List<TileListItem> tileList = new List<TileListItem>();
            switch (transportDir)
            {
                case 0: y -= TRANSPORT_RAT_SPEED; break;
                case 1: x += TRANSPORT_RAT_SPEED; dir = 1; break;
                case 2: y += TRANSPORT_RAT_SPEED; break;
                case 3: x -= TRANSPORT_RAT_SPEED; dir = -1; break;
            }

            // Overlapping any object that is not a tube undoes this frame's move back to oldX/oldY
            // and reverses direction.
            tileObjectList = gt.getObjectListAt(x - width / 2, y - height, x + width / 2, y);
            if (tileObjectList.Count() > 0)
            {
                int result = 1;
                {
 
                    for (int i = 0; i < tileObjectList.Count(); i++)
                    {
                        ObjectType tp = tileObjectList[i].objType;
                        if (tp != ObjectType.UL_TUBE && tp != ObjectType.UR_TUBE && tp != ObjectType.DL_TUBE && tp != ObjectType.DR_TUBE && tp != ObjectType.VERTICAL_TUBE && tp != ObjectType.HORIZONTAL_TUBE)
                        {
                            result = 0;
                            break;
                        }
                    }
                    if (result == 0)
                    {
                        x = oldX;
                        y = oldY;
                        transportDir = (transportDir + 2) & 3;
                        if (transportDir == 3)
                        {
                            dir = -1;
                        }
                        else if (transportDir == 1)
                        {
                            dir = 1;
                        }
                    }
                }
            }

            // A solid tile with neither passage property also reverses the rat. Here the position
            // is not undone. Reversing into 3 faces left, into 2 faces right, and other directions
            // keep the facing until the next move sets it.
            tileList = g.map.getTileList(x - width / 2, y - height, width, height, false);
            int i2;
            for (i2 = 0; i2 < tileList.Count(); i2++)
            {
                TileListItem tli = tileList[i2];
                uint prop;
                prop = g.map.layerList[tli.nLayer].getTileProperty(tli.posX, tli.posY, (int)TileProp.SOLID, 1);
                if (prop != 0)
                {
                    prop = g.map.layerList[tli.nLayer].getTileProperty(tli.posX, tli.posY, (int)TileProp.HORIZONTAL_RAT_PASSAGE, 1);
                    if(prop==0)
                    prop = g.map.layerList[tli.nLayer].getTileProperty(tli.posX, tli.posY, (int)TileProp.VERTICAL_RAT_PASSAGE, 1);
                    if (prop==0)
                    {
                            transportDir = (transportDir + 2) & 3;
                            if ((transportDir & 2) != 0) // 2,0, 3,1
                            {
                                if (transportDir == 3)
                                {
                                    dir = -1;
                                    return;
                                }

                                dir = 1;
                            }


                        return;

                    }

                }
            }

            int n1;
            int n2;
            int elbow;
            n1 = comptaDisparadors(tileList, TileProp.HORIZONTAL_RAT_PASSAGE);
            n2 = comptaDisparadors(tileList, TileProp.VERTICAL_RAT_PASSAGE);
            // Turns are only checked when the rat is aligned on an odd 8-pixel column and an even
            // row with four tiles of each passage, which is the 2x2 block of a corner piece.
            if ((x >> 11) % 2 != 0 && (y >> 11) % 2 == 0 && n1 == 4 && n2 == 4)
            {
                elbow = -1;
                for (i2 = 0; i2 < tileList.Count(); i2++)
                {
                    if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_UP_LEFT) > 0)
                    {
                        elbow = 0;
                    }
                    else if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_UP_RIGHT) > 0)
                    {
                        elbow = 1;
                    }
                    else if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_DOWN_LEFT) > 0)
                    {
                        elbow = 2;
                    }
                    else if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_DOWN_RIGHT) > 0)
                    {
                        elbow = 3;
                    }
                }



                if (elbow!=-1)
                {
                    // Each corner joins two openings. For example, an up-left corner turns a rat
                    // moving down (2) to the left (3) and sends any other arrival up (0). The
                    // position is then snapped to the grid.
                    switch (elbow)
                    {
                        case 0:
                            transportDir = (transportDir == 2) ? 3 : 0;
                            break;
                        case 1:
                            transportDir = (transportDir == 2) ? 1 : 0;
                            break;
                        case 2:
                            transportDir = (transportDir == 0) ? 3 : 2;
                            break;
                        case 3:
                            transportDir = (transportDir == 0) ? 1 : 2;
                            break;
                    }

                    x = (x + 1024) & ~(0x7ff);
                    y = (y + 1024) & ~(0x7ff);
                }
            }

            n1 = comptaDisparadors(tileList, TileProp.HORIZONTAL_RAT_PASSAGE);
            n1 += comptaDisparadors(tileList, TileProp.VERTICAL_RAT_PASSAGE);
            // With no passage tile left around it, the rat falls out of the tube. A horizontal
            // exit only sets the facing. A vertical exit records the time, so
            // checkTransportadorRates skips downward entry for 200 ms.
            if (n1 == 0)
            {
                setSeq(Anim.Fall);
                if (transportDir == 1)
                {
                    dir = 1;
                    return;
                }
                else if (transportDir == 3)
                {
                    dir = -1;
                    return;
                }
                lastVerticalEndTransporterUsed = g.currentLevelMilis;
            }

        }

        /// <summary>
        /// Two acceptable elbow properties per direction, at indexes direction×2 and direction×2+1.
        /// transportadorHelper uses them when a cross passage is also present.
        /// </summary>
        TileProp[] directionArray = new TileProp[]
        {
                TileProp.RAT_PASSAGE_DOWN_RIGHT, TileProp.RAT_PASSAGE_DOWN_LEFT, TileProp.RAT_PASSAGE_UP_LEFT,
                TileProp.RAT_PASSAGE_DOWN_LEFT, TileProp.RAT_PASSAGE_UP_RIGHT, TileProp.RAT_PASSAGE_UP_LEFT,
                TileProp.RAT_PASSAGE_UP_RIGHT, TileProp.RAT_PASSAGE_DOWN_RIGHT
        };

        /// <summary>
        /// Rise per frame in half pixels (each entry × 128) for a rat climbing a step: 10+7+6+5+4+4
        /// = 36 up, then 4 down, for a net 16 pixels. The final 0 triggers the step forward.
        /// </summary>
        int[] upArray = new int[]
        {
                10, 7,6,5,4,4,-4,0
        };

        void processaGoingUp()
        {
            // Climbing moves y directly with no collision test, and relies on the space checked
            // before the climb started.
            int y1 = upArray[(this.goingUpIndex)];

            y -= y1 * 128;
            goingUpIndex++;

            if (y1 == 0)
            {
                // After rising, the rat steps one pixel forward. If that works it settles down by
                // up to 2.5 pixels onto the step; if not it turns round. Either way the climb
                // ends.
                int ok;
                if (dir > 0)
                { 
                    ok = tryToMove(RAT_SPEED, 0);
                }
                else
                {
                    ok = tryToMove(-RAT_SPEED, 0);
                }

                if(ok != 0)
                {
                    ok = tryToMove(0, 16 * 40);
                    goingUp = false;
                }
                else
                {
                     dir = -dir;
                     goingUp = false;
                }

            }

        }

        /// <summary>
        /// Updates one rat for a frame. It returns true only when the exit kick animation has
        /// finished and false on every other path. Launcher, tube-entry and egg checks run after
        /// the movement states, except for rats still appearing, kicking or in a tube.
        /// </summary>
        public bool liveRat()
        {
            int result = 0;
            int sw = 0;


            // memoritzar posicio antiga
            saveOldPosition();



            // A rat still emerging does nothing else this frame. Once the animation ends it
            // switches to Fall and carries on this same frame.
            if (getSeq() == Anim.duckAppear)
            {
                avancaSeq(MILIS_PER_FRAME);
                if(endSeq())
                {
                    setSeq(Anim.Fall);
                }
                else return false;
                
            }


            if (getSeq() == Anim.Kick)
            {
               avancaSeq(MILIS_PER_FRAME);
                if(endSeq()) return true;
                return false;
            }
            

            // Tube travel replaces all other movement and checks for the frame.
            if (getSeq() == Anim.Transport)
            {
                processaTransportRata();
                this.goingUp = false;
                return false;
            }


            if (getSeq() == Anim.Fly)
            {
                avancaSeq(MILIS_PER_FRAME);
                switch (flyDir)
                {
                    case 0:
                        // Flight moves 1024 units (4 pixels) per frame and drops into Fall at the
                        // first obstacle.
                        result = tryToMove(0, -16 * 64);
                        if (result == 0)
                        {
                            setSeq(Anim.Fall);
                        }
                        break;
                    case 1:
                        result = tryToMove(16 * 64, 0);
                        if (result == 0)
                        {
                            setSeq(Anim.Fall);
                        }
                        break;
                    case 3:
                        result = tryToMove(-16 * 64, 0);
                        if (result == 0)
                        {
                            setSeq(Anim.Fall);
                        }
                        break;
                }
            }
            else if (getSeq() == Anim.Fall)
            {
                avancaSeq(MILIS_PER_FRAME);
                // Falls 640 units (2.5 pixels) per frame. Landing switches to Walk and sets sw,
                // which tells checkDisparadorRates the rat just landed.
                result = tryToMove(0, 16 * 40);
                if (result == 0)
                {
                    setSeq(Anim.Walk);
                    sw = 1;
                }
            }
            else if (getSeq() == Anim.Walk && (delayNextTurn) != true)
            {
                avancaSeq(MILIS_PER_FRAME);
                // The exit needs an exact pixel match between the rat's anchor and the RAT_END
                // point.
                if (getSeq() != Anim.Fly && g.ratEndHole.x == (x >> 8) && g.ratEndHole.y == (y >> 8))
                {
                    setSeq(Anim.Kick);
                    return false;
                }

                if (this.goingUp==true)
                {
                    processaGoingUp();
                }

                else
                {
                    int stepX;

                    if (dir > 0)
                    {
                        stepX = RAT_SPEED;
                    }
                    else
                    {
                        stepX = -RAT_SPEED;
                    }

                    result = tryToMove(stepX, 0);
                    if (result != 0)
                    {
                        // is moving :)
                        stuck = 0;
                    }

                    // A blocked rat tries climbing out upward. If it is inside a solid non-tube
                    // object it climbs when there is room above, otherwise it turns round, and
                    // after 60 blocked frames it pushes forward through the obstacle instead.
                    if (result == 0) // can't   
                    {
                        int climbX, climbY;
                        climbX = x + stepX;
                        climbY = y - 16 * 256;

                        if (stuckInsideObject(true) == true)
                        {
                            if (checkSpace(x ,y - height , width, height, 0,0))
                            {
                                goingUp = true;
                                goingUpIndex =0;
                            }
                            else
                            {
                                // only turn if we are no stuck, in a hint to not leave the player
                                // indefinetly blocked by a rat
                                stuck++;
                                if (stuck < 60) // about 2 sec
                                {
                                    dir = -dir;
                                }
                                else
                                {
                                    x += stepX;
                                }
                                
                            }
                            
                            
                        }
                        else
                        {
                            // Not inside anything: climb if the box one step ahead and 16 pixels
                            // up is free, else try entering a tube, else turn round.
                            if (checkSpace(climbX, climbY, width, height, 0, 0)) 
                            {
                                goingUp = true;
                                goingUpIndex = 0;
                                
                            }
                            else
                            {
                                if (checkTransportadorRates(-1)==false)
                                    dir = -dir;
                            }
                        }
                    }
                }



                // Nothing 1/16 pixel below and not climbing means the rat has walked off an edge.
                result = tryToMove(0, 16, true);
                if (result != 0  && (goingUp) != true)
                {
                    setSeq(Anim.Fall);
                }

            }

            // Cleared every frame, so a delay from separaRates lasts exactly one update.
            delayNextTurn = false;

            processaEggCapture();


            result = checkDisparadorRates(sw != 0);
            checkTransportadorRates(result);


            checkEggCapture();

            return false;

        }


        /// <summary>
        /// Only walking rats get captured. If several eggs overlap, the last one in the list wins,
        /// and the capture lasts until processaEggCapture or the egg's own check clears it.
        /// </summary>
        void checkEggCapture()
        {
            int i;
            
            if (nSeq != (int)Anim.Walk) return;

            List<GameObject> list = gt.getObjectListAt(x - width / 2, y - height, x + width / 2, y);
            for (i = 0; i < list.Count(); i++)
            {
                if(list[i].objType == ObjectType.EGG)
                {
                    capturedByObject = list[i];

                }
            }

        }

    
        /// <summary>
        /// Keeps a captured rat pacing near its egg. Once the rat walks more than 32 pixels past
        /// it, the rat turns back. For example, with the egg at 100 px and the rat at 140 px moving
        /// right, xdif is -40 px, so the rat turns left.
        /// </summary>
        void processaEggCapture()
        {
            if (capturedByObject == null)
            {
                return;
            }

            // An egg no longer in g.gameObjectList releases the rat.
            if(g.gameObjectList.Contains(capturedByObject)==false)
            {
                capturedByObject=null;
                return;
            }

            int xdif = capturedByObject.x - x;
            if (xdif < -32 * 256 && dir > 0)
            {
                dir = -dir;
            }
            if (xdif > 32 * 256 && dir < 0)
            {
                dir = -dir;
            }

        }


        /// <summary>
        /// Converts a top-left pixel position into the bottom-centre fixed-point anchor of a
        /// 16-pixel-square object that uses the shared objects sprite set. Callers that must not be
        /// grabbable clear canBeGrabbed afterwards.
        /// </summary>
        public void setupGenericObject16x16(int x, int y, int _staticSprite, ObjectType _objType)
        {
            x += 8;
            y += 16;
            init(x << 8, y << 8, 16 * 256, 16 * 256, 1);
            setAnimation(gt.getObjectsMSP());
            setStaticSprite(_staticSprite);
            objType = _objType;
            canBeGrabbed = true; 

        }

        void attachMSP(Animation2D anim)
        {
            animation =  anim;
        }

        /// <summary>
        /// The same anchor conversion for a w×h trigger with no animation set and no sprite.
        /// </summary>
        void setupGenericInvisibleObject(int x, int y, ObjectType type, int w = 32, int h = 8)
        {
            x += w >> 1;
            y += h;
            init(x << 8, y << 8, (w << 8), (h << 8), 1);
            attachMSP(null);
            setStaticSprite(-1); // no static sprite found
            objType = type;

        }

        bool isTube(GameObject obj)
        {
            if (obj == null) return false;

            switch (obj.objType)
            {
                case ObjectType.UL_TUBE:
                case ObjectType.UR_TUBE:
                case ObjectType.DL_TUBE:
                case ObjectType.DR_TUBE:
                case ObjectType.VERTICAL_TUBE:
                case ObjectType.HORIZONTAL_TUBE:
                    {
                        return true;
                    }

            }
            return false;
        }

        /// <summary>
        /// Returns false without effect while invulnerable or already out of lives. Otherwise it
        /// plays the hit sound and either starts 120 frames of invulnerability or, at zero lives,
        /// ends the game and the level. For example, life 3 becomes 2, and life 1 becomes 0 and
        /// sets gameOver.
        /// </summary>
        bool loseLife()
        {
            if (tempsInvulnerable > 0) return false;
            if (life <= 0) return false;
            
            life--;
            if (life > 0)
            {
                tempsInvulnerable = 120; // 2 secs
            }
            else
            {
                g.gameOver = true;
                g.endingLevel = true;
            }
            
            Sound.playSfx(g.sfx.getHit, 1f);

            return true;
        }

        void comprovaMortPerPunxes()
        {
            int n, prop, i;

            // Looks at the tiles in a strip 16 units (1/16 pixel) deep under the feet.
            List<TileListItem> list = g.map.getTileList(x-width/2, y, width, 16,false);
            if (list.Count() <= 0) return;

            n = 0;
            for (i = 0; i < list.Count(); i++)
            {
                TileLayer tl = g.map.layerList[list[i].nLayer];
                prop = (int)tl.getTileProperty(list[i].posX, list[i].posY, (int)TileProp.SOLID);
                if (prop != 0)
                {
                    prop = (int) tl.getTileProperty(list[i].posX, list[i].posY, (int)TileProp.DAMAGE_ON_WALK);
                    if (prop == 0)
                        break;
                    n = 1;
                }
            }

            // Damage needs at least one solid tile underfoot and every solid tile to be a damaging
            // one. Any safe solid tile breaks the loop early, so standing half on safe ground
            // protects the player.
            if (i == list.Count() && n!=0)
            {
                this.loseLife();
            }
        }

        /// <summary>
        /// Handles the player's jump and fall frames, then lets left and right steer in the air.
        /// </summary>
        void controllerJumping()
        {
            onPlatform = false;
            int sw;
            if (getSeq() == Anim.jump)
            {
                sw = tryToMove(0, -this.jumpArray[jumpIndex] * 256);
                jumpIndex++;
                // The rise ends at the -1 terminator or when the head hits something. The fall
                // then starts from fallArray's slowest entry.
                if (this.jumpArray[jumpIndex] == -1 || sw == 0)
                {
                    jumpIndex = 0;
                    setSeq(Anim.Fall);
                }
            }
            else // Fall
            {
                sw = tryToMove(0, fallArray[jumpIndex]*256);
                if (sw == 0)
                {
                    jumpIndex = -1;
                    setRestSeq();


                    // havent fall for a while?
                    sw = y - lastStableY;
                    if (sw > MAX_FALL_HEIGHT * 256)
                    {
                        loseLife();
                    }

                    this.stepFall();
                    lastStableY = y;
                    comprovaMortPerPunxes();

                    // A jump pressed during the fall is taken on the landing frame, giving an
                    // immediate rebound.
                    if (g.keyb.jump == true)
                    {
                        g.keyb.releaseJump();
                        setSeq(Anim.jump);
                        this.jumpIndex = 0;
                        return;
                    }
                }
                else
                {
                    if( this.fallArray[jumpIndex+1] != -1)
                        jumpIndex++;
                }
            }

            // lateral move
            if (g.keyb.right == true)
            {
                sw = tryToMove(this.getCharSpeedAbs(), 0);
                dir = 1;
            }
            else if (g.keyb.left == true)
            {
                sw = tryToMove(-getCharSpeedAbs(), 0);
                dir = -1;

            }
        }

        /// <summary>
        /// len is in 16-pixel units. The stone's liveObject consumes it 8 pixels per frame.
        /// </summary>
        void kick(int len, int _kickDir)
        {
            this.kickLen = len << 12;
            this.kickDir = _kickDir;

        }
        /// <summary>
        /// Runs the action button and returns true when something consumed the action, which ends
        /// controller's frame early. Stone kicks do not return, so movement continues.
        /// </summary>
        bool objectActivation()
        {
            int n, i;
            GameObject go;

            List<GameObject> gameObjectList;
            if (this.dir == -1)
            {
                // Every non-grabbable stone in a strip 6 pixels wide and 4 pixels tall against the
                // player's facing side gets kicked.
                gameObjectList = gt.getObjectListAt(x-width/2-6*256, y-4*256, x-width/2, y);
            }
            else
            {
                gameObjectList = gt.getObjectListAt(x+width/2, y-4*256, x+width/2+6*256, y);
            }

            n = gameObjectList.Count();
            if (n != 0)
            {
                for (i = 0; i < n; i++)
                {
                    go = gameObjectList[i];
                    if (go.objType == ObjectType.PEDRA_NO_AGAFABLE)
                    {
                        g.krusty.setSeq(Anim.Kick);
                        go.kick(3, this.dir);
                        Sound.playSfx(g.sfx.soundDoor2, 1f);
                    }
                }
            }

            // The remaining interactions look 16 units below the feet, at objects the player
            // stands on. The first teleport, bomb, switch or shop found is handled, and the search
            // ends there.
            gameObjectList = gt.getObjectListAt(x - width / 2, y, x + width / 2, y + 16);
            n = gameObjectList.Count();
            if (n != 0)
            {
                for (i = 0; i < n; i++)
                {
                    go = gameObjectList[i];
                    if (go.objType == ObjectType.TELEPORT)
                    {
                        teleportMode = true;
                        teleportTargetX = go.punt[0].x << 8;
                        teleportTargetY = go.punt[0].y << 8;

                        // full a sec
                        int maxTp = 60;
                        // Spreading the trip over 60 frames gives steps of distance/60.
                        // processTeleportMode snaps to the target to absorb the division
                        // remainder.
                        teleportSpeedX = (teleportTargetX - x) / maxTp;
                        teleportSpeedY = (teleportTargetY - y) / maxTp;

                        Sound.playSfx(g.sfx.transport, 1f);
                        return true;
                    }

                    if (go.objType == ObjectType.BOMB)
                    {
                        // A counting bomb is defused back to idle and can be carried again. An
                        // idle bomb is started on one of two countdown sequences at random and
                        // cannot be carried while counting.
                        if(go.nSeq==(int)Anim.Walk || go.nSeq==(int)Anim.jump)
                        {
                            // bomba consumida
                            go.setSeq(Anim.Fall);
                            go.canBeGrabbed = true;
                        }
                        else
                        {
                            if((g.random.getInt()&1)!=0)
                            {
                                go.setSeq(Anim.Walk);
                            }
                            else
                            {
                                go.setSeq(Anim.jump);
                            }
                            go.canBeGrabbed = false;
                        }
                        return true;
                    }

                    if(go.objType == ObjectType.SWITCH)
                    {
                        if(go.switchStatus!=0)
                        {
                            // inactiu
                            return true;
                        }
                        // Marking the switch used first makes it work only once.
                        go.switchStatus = 1;

                        Sound.playSfx(g.sfx.switchOffDoor, 1f);

                        
                        for (i = 0; i < n; i++)
                        {
                            ObjectType objType;
                            objType = go.switchObjectType;
                            if( objType == ObjectType.DOOR_BLUE
                             || objType  == ObjectType.DOOR_RED 
                             || objType  == ObjectType.DOOR_GREEN )
                            {
                                // Removes every object of the switch's door type.
                                gt.removeFromGameObjectsOfType(objType);
                                return true;
                            }
                        }
                        return true;
                    }

                    if(go.objType == ObjectType.SHOP)
                    {
                        // go to shop, if there is 
                        if(g.shopObjectList.Count()>0)
                        {
                            // The shop opens only when it has items and the player's hands are
                            // empty.
                            if(g.krusty.maleta==null)
                            {
                                g.shopMode = true;
                             }

                        }
                        return true;
                    }

                }
            }
            return false;

        }

        void stepSound(bool leftFoot)
        {
            float fvol;
            // Footsteps get a randomised volume from cpp.fRandBetween, and the sound set follows
            // the level's world flags.
            fvol = cpp.fRandBetween(0.4f,0.6f);
            if(g.isSpaceship)
            {
                if (leftFoot)
                {
                    Sound.playSfx(g.sfx.soundStepMetal2, fvol);
                }
                else
                {
                    Sound.playSfx(g.sfx.soundStepMetal1, fvol);
                    
                }


            }
            else if(g.isEgypt)
            {
                if (leftFoot)
                {
                    Sound.playSfx(g.sfx.soundStepEgypt2, fvol);
                }
                else
                {
                    Sound.playSfx(g.sfx.soundStepEgypt1, fvol);

                }
            }
            else
            {
                if (leftFoot)
                {
                    Sound.playSfx(g.sfx.soundStepIce2, fvol);
                }
                else
                {
                    Sound.playSfx(g.sfx.soundStepIce1, fvol);
                }
            }

        }
        // for metal soundof rat landing
        void stepFall()
        {
            // Landing volume: for the player it comes from the drop height, for any other object
            // from its squared distance to the player.
            int dist;
            int v = 0;
            if(this == g.krusty)
            {
                dist = g.krusty.y - lastStableY;
                if (dist < 0) dist = 0;

                // dist >> 9 is half the drop in pixels. For example, a 64-pixel drop gives 32 + 32
                // = 64, doubled to 128, a volume of 0.5.
                dist = 32 + (dist>>9);
                if (dist > 255) dist = 255;
                v = dist;
            }
            else
            {
                // compute the distance to krusty instead
                int distanceSQR;
                distanceSQR = gt.getDistanceToObjectSQR(g.krusty, x, y);
                // Within 4000 squared-distance units the base volume is 64. Beyond that it drops
                // by one per 800 units, reaching 0 at 55200, and after doubling, landings away
                // from the player never pass half volume.
                if (distanceSQR < 4000)
                {
                    v = 64;
                }
                else
                {
                    distanceSQR = 64 - ((distanceSQR - 4000) / 800);
                    if (distanceSQR < 0) distanceSQR = 0;
                    v = distanceSQR;

                }

            }

            v *= 2; // allow more volume
            if (v > 256) v = 256;

            if(g.isSpaceship)
            {
                Sound.playSfx(g.sfx.soundFallMetal, v / 256.0f);
            }
            else if ( g.isEgypt)
            {
                Sound.playSfx(g.sfx.soundFallEgypt, v / 256.0f);
            }
            else
            {
                Sound.playSfx(g.sfx.soundFallIce, v / 256.0f);
            }
        }


      
        // 
        Rectangle getObjectBoundingBox()
        {
            return new Rectangle();
        }


        void checkEnemies()
        {
            // While invulnerable, the player only counts the timer down and skips contact checks.
            if (tempsInvulnerable>0)
            {
                tempsInvulnerable--;
                return;
            }

            List<GameObject> touching = gt.getObjectListAt(x - width / 2, y - height, x + width / 2, y);
            if (touching.Count() == 0)
                return;

            for (int i = 0; i < touching.Count(); i++)
            {
                if(touching[i].deadly==true)
                {
                    GameObject deadlyObject = touching[i];
                    getSprite();
                    deadlyObject.getSprite();
                    // Only the first deadly contact in a frame can succeed, because loseLife then
                    // sets invulnerability or leaves no lives. An ENEMY2 that hits the player also
                    // blows up at its own 8-pixel tile.
                    if (loseLife() == true)
                    {
                        if (deadlyObject.objType == ObjectType.ENEMY2)
                        {
                            Explosion.addTileFromBombExplosion(deadlyObject.x / 256 / 8, deadlyObject.y / 256 / 8);
                            Sound.playSfx(g.sfx.soundExplosion1, 1f);

                        }
                    }

                }



            }


        }

        /// <summary>
        /// Runs the player for one frame. Teleport travel overrides everything; otherwise the steps
        /// are pickups and damage, stable-height tracking, jump or fall, locked animations,
        /// walking, jumping, actions, grab or drop, and finally the check for ground underfoot.
        /// </summary>
        public void controller()
        {
            int result, newx, newy;
            bool isSpace;
            bool bestMovement = false;
            


            saveOldPosition();


            if (teleportMode == true)
            {
                processTeleportMode();
                return;
            }
            grabMoney();
            checkEnemies();


            tryToMove(0, 0, true);
            // On the ground the stable height follows the player and spikes are checked. While
            // rising it tracks the highest point reached, so fall damage is measured from the top
            // of the jump.
            if (getSeq() == Anim.Stay || getSeq() == Anim.Walk || getSeq() == Anim.borde)
            {
                lastStableY = y;
                comprovaMortPerPunxes();
            }
            else if (lastStableY > y)
            {
                lastStableY = y;
            }

            // If we are in mid-jump, the code will use different movement functions and not allow the control to be used in the normal way
            if (jumpIndex != -1)
            {
                controllerJumping();
                return;
            }

            // During the level-end animation the player takes no input.
            if (getSeq() == Anim.endLevel)
            {
                avancaSeq(MILIS_PER_FRAME);
                if (endSeq())
                { 
                    g.currentRats++;
                    g.currentLevel++;
                }

                return; // prohibited all action
                
            }
            if (getSeq() == Anim.Kick)
            {
                avancaSeq(MILIS_PER_FRAME);
                if (endSeq())
                {
                    setRestSeq();
                }

                return; // prohibited all action
            }
            if (g.keyb.right == true)
            {

                // The first frame out of rest only switches to Walk. Later frames advance the
                // animation, and frame flags 256 and 512 mark the two footfall sounds.
                if (isResting() == true)
                {
                    setSeq(Anim.Walk);
                    dir = 1;
                }
                else
                { 
                    if (getSeq() != Anim.Walk)
                    {
                        setSeq(Anim.Walk);
                    }
                    avancaSeq(MILIS_PER_FRAME);
                    dir = 1;  // right !!
                    if ((getAnimationFlags() & 256) != 0)
                    {
   
                        stepSound(false);

                    }
                    if ((getAnimationFlags() & 512) != 0)
                    {

                        stepSound(true);
                    }
                }
                
               result = tryToMove(getCharSpeedAbs(), 0);
               if (result == 0)
                {
                  // blocked, check for the ability to climb a step
                  newx = x + getCharSpeedAbs();
                  // When blocked, tries one step up: (y - 1) rounded down to a 16-pixel row. For
                  // example, y at 80 pixels tests 64, and y at 88 tests 80. If that spot is free,
                  // the player rises 4 pixels and retries, repeating on following frames until
                  // clear.
                  newy = y - 1;
                  newy &= ~(0x1000 - 1);
                  if(checkSpace(newx, newy, width, height, 0, 0))
                  {
                      bestMovement = true;
                      y -= FALL_SPEED;
                      result = tryToMove(getCharSpeedAbs(), 0);
                  }
                  else
                  {
                      setSeq(Anim.Stay);
                  }

                }

            }
            else if (g.keyb.left == true)
            {

                if ((this.isResting()) == true)
                {
                    setSeq(Anim.Walk);
                    dir = -1;
                }
                else
                {
                    if (getSeq() != Anim.Walk)
                    {
                        setSeq(Anim.Walk);
                    }
                    avancaSeq(MILIS_PER_FRAME);
                    dir = -1; // left !!
                    if ((getAnimationFlags() & 256) != 0)
                    {

                        stepSound(false);

                    }
                    if ((getAnimationFlags() & 512) != 0)
                    {

                        stepSound(true);
                    }
                }
                

                result = tryToMove(-getCharSpeedAbs(), 0);
                if (result == 0)
                {
                  // blocked, check for the ability to climb a step
                  newx = x - getCharSpeedAbs();
                  newy = y - 1;
                  newy &= ~(0x1000 - 1);
                  if(checkSpace(newx, newy, width, height, 0, 0))
                  {
                      bestMovement = true;
                      y -= FALL_SPEED;
                      result = tryToMove(-getCharSpeedAbs(), 0);
                  }
                  else
                  {
                      setSeq(Anim.Stay);
                  }

                }
            }
            else
            {
                setRestSeq();
            }



            
            if (g.keyb.jump==true )
                {
                    // Check if there is a square above the player - if not, there is enough space for the jump animation
                    isSpace = checkSpace(x, y - 16*16, width, height, 0, 0);
                    
                    if (isSpace==true)
            {
                // Releasing the key consumes the press, so holding jump does not repeat it.
                g.keyb.releaseJump();
                        setSeq(Anim.jump);
                        jumpIndex = 0;
                        onPlatform = false;
                        return;
                    }
                }



            if (g.keyb.action == true)
            {
                if(objectActivation()== true)
                {
                    return;

                }

            }



            if (g.keyb.down==true)
            {
                g.keyb.releaseDown();
                if (this.maleta == null)
                {
                    // Picks up the first grabbable, non-ghost object in a one-unit probe just
                    // below the centre of the feet. Any tube or launcher tiles it drew are wiped
                    // from the map, and the object leaves g.gameObjectList while held.
                    List<GameObject> olist = gt.getObjectListAt(x, y + 16, x + 1, y + 17);
                    for (int zz = 0; zz < olist.Count(); zz++)
                    {
                        if (olist[zz].canBeGrabbed == true && olist[zz].isGhost==false)
                        {
                            // grab it
                            olist[zz].grabDropObjectProcessing(false); // remove tubes stuff
                            maleta = olist[zz];

                            // pick it
                            g.gameObjectList.Remove(maleta);

                            Sound.playSfx(g.sfx.soundGrabDrop, 1f);

                            break;
                        }
                    }

                }
                else
                {       

                    // A drop needs the feet exactly on a 16-pixel row and neither a lift nor a
                    // teleport underfoot.
                    if( (y&(16*256-1))==0  && podemDeixarObjecte()==true)
                    {
                        newx = x;
                        newy = y;

                        isSpace = checkSpace(x, y, width, height,0,0);
                        newy = y;
                        // Centres the object in the player's 16-pixel column. For example, x = 90
                        // px gives column 5, and (5 × 2 + 1) × 8 = 88 px.
                        newx = x>>12;
                        newx = newx<<1;
                        newx |= 1;
                        newx = newx<<11;

                        // The player climbs onto the dropped object. If there is no room above,
                        // the climb is undone and nothing is dropped.
                        y -= maleta.height;
                        isSpace = checkSpace(x, y, width, height, 0, 0);
                        if (isSpace == false)
                        {
                            y += maleta.height;
                        }
                        else
                        {
                            maleta.x = newx;
                            maleta.y = newy;

                            maleta.grabDropObjectProcessing(true);

                            g.gameObjectList.Add(maleta);
                            maleta = null;

                            Sound.playSfx(g.sfx.soundGrabDrop, 1f);
                        }

                    }
                }


            }

            // With nothing just below, a gap deeper than 16 pixels starts a real fall. A shallower
            // gap is stepped down 4 pixels at a time without leaving the ground state. Stepping up
            // this frame suppresses both.
            result = tryToMove(0, 16, true);
            if (result != 0 && bestMovement != true)
            {
                result = tryToMove(0, 4096+1, true);
                 
                if(result != 0)
                {
                     jumpIndex = 0;
                     setSeq(Anim.Fall);
                     return;
                }
                else
                {
                    tryToMove(0, FALL_SPEED);
                }
            }
        }



            int grabMoney()
            {
                int z;
                GameObject assetColPegat;


                // The pickup box covers the middle of the body, from 3/4 of the height above the
                // feet down to 1/4. Each CARGOL inside it is removed and counted. The return is 1
                // whenever anything overlaps, coin or not.
                List<GameObject> list = gt.getObjectListAt(x - width / 2, y - height / 2-height/4, x + width / 2, y - height / 4);
                if (list.Count() == 0)
                {
                    return 0;
                }

                for (z=0; z<list.Count(); z++)
                {
                    assetColPegat = list[z];
                    if (assetColPegat.objType == ObjectType.CARGOL)
                    {
                        g.gameObjectList.Remove( assetColPegat);
                        g.money++;
                        g.showMoneyTimeRemaining = 1;
                        Sound.playSfx(g.sfx.coin, 1f);
                    }
                }                

                return 1;
            }

            /// <summary>
            /// Keeps the map in step with a carried tube or launcher. Dropping paints the object's
            /// 2x2 tile block into empty cells, and grabbing clears the block where the matching
            /// passage or launch property is present. Only the first layer whose speedX and speedY
            /// both equal 1 &lt;&lt; 16 is written.
            /// </summary>
            public void grabDropObjectProcessing(bool drop)
            {
                switch (objType)
                {
                    case ObjectType.UL_TUBE:
                    case ObjectType.UR_TUBE:
                    case ObjectType.DL_TUBE:
                    case ObjectType.DR_TUBE:
                    case ObjectType.VERTICAL_TUBE:
                    case ObjectType.HORIZONTAL_TUBE:
                        {
                            List<TileListItem> list = new List<TileListItem>();                            
                            // The one-pixel probe just above and left of the anchor finds the
                            // lower-left 8-pixel tile of the object's 16-pixel cell. The block
                            // written spans that tile's column and the next, and its row and the
                            // one above.
                            list = g.map.getTileList(x - 1, y - 1, 1, 1, true);

                            for (int j = 0; j < list.Count; j++)
                            {
                                TileListItem tli = list[j];
                                TileData td;

                                if (g.map.layerList[tli.nLayer].speedX == (1 << 16) && g.map.layerList[tli.nLayer].speedY == (1 << 16))
                                {
                                    uint prop;

                                    if(drop)
                                    {
                                        td = g.map.layerList[tli.nLayer].getTileAt(tli.posX, tli.posY);
                                        if(td.bmpID!=255)
                                            continue;
                                    }
                                    else
                                    {
                                        if (objType == ObjectType.VERTICAL_TUBE || objType == ObjectType.HORIZONTAL_TUBE)
                                        {
                                            prop = g.map.layerList[tli.nLayer].getTileProperty(tli.posX, tli.posY, (int)TileProp.HORIZONTAL_RAT_PASSAGE, 2);
                                            if (prop == 0)
                                                continue;

                                        }
                                        else
                                        {
                                            prop = g.map.layerList[tli.nLayer].getTileProperty(tli.posX, tli.posY, (int)TileProp.RAT_PASSAGE_UP_LEFT, 4);
                                            if (prop == 0)
                                                continue;
                                        }
                                    }
                                    td = g.map.layerList[tli.nLayer].getTileAt(tli.posX, tli.posY);

                                    if (drop)
                                    {
                                        td.bmpID = (byte) g.infoTuberiaBmp;
                                        td.index = (ushort) g.infoTuberiaIndex;
                                        td.flags = 0;


                                        // Each tube kind uses its own 2x2 block, a whole number of
                                        // 512-index steps (two tile rows) from g.infoTuberiaIndex.
                                        if (objType >= ObjectType.VERTICAL_TUBE)
                                        {
                                            td.index += (ushort)(512 * ((int)objType - (int)ObjectType.VERTICAL_TUBE - 2));

                                        }
                                        else
                                        {
                                            td.index += (ushort)(512 * ((int)objType - (int)ObjectType.UL_TUBE));
                                        }

                                    }
                                    else
                                    {
                                        // restore original tile data
                                        td.bmpID = 255;
                                        td.index = 0;
                                        td.flags = 0;

                                    }
                                    // Up left 
                                    g.map.layerList[tli.nLayer].setTile(tli.posX, tli.posY - 1, td);
                                    // Up right
                                    if (drop) td.index++;
                                    g.map.layerList[tli.nLayer].setTile(tli.posX + 1, tli.posY - 1, td);
                                    // Down left
                                    if (drop) td.index += (256 - 1);
                                    g.map.layerList[tli.nLayer].setTile(tli.posX, tli.posY, td);
                                    // Down right
                                    if (drop) td.index++;
                                    g.map.layerList[tli.nLayer].setTile(tli.posX + 1, tli.posY, td);

                                    return;
                                }
                            }
                        }
                        break;

                    case ObjectType.THROW_UP:
                    case ObjectType.THROW_RIGHT:
                    case ObjectType.THROW_DOWN:
                    case ObjectType.THROW_LEFT:
                        {
                            List<TileListItem> list = new List<TileListItem>();                            
                            list = g.map.getTileList(x - 1, y - 1, 1, 1, true);

                            for (int j = 0; j < list.Count; j++)
                            {
                                TileListItem tli = list[j];
                                TileData td;

                                if (g.map.layerList[tli.nLayer].speedX == (1 << 16) && g.map.layerList[tli.nLayer].speedY == (1 << 16))
                                {
                                    uint prop;

                                    if(drop)
                                    {
                                        td = g.map.layerList[tli.nLayer].getTileAt(tli.posX, tli.posY);
                                        if(td.bmpID!=255)
                                            continue;
                                    
                                    }
                                    else
                                    {
                                        // Reads the 4-bit group starting at the launch property
                                        // that matches this launcher's direction.
                                        prop = g.map.layerList[tli.nLayer].getTileProperty(tli.posX, tli.posY, (int)TileProp.LAUNCH_UP + (int)objType - (int)ObjectType.THROW_UP, 4);
                                        if (prop == 0) continue;
                                    }

                                    td = g.map.layerList[tli.nLayer].getTileAt(tli.posX, tli.posY);
                                    if (drop)
                                    {
                                        td.bmpID = (byte)g.infoLauncherBmp;
                                        td.index = (ushort)g.infoLauncherIndex;
                                        td.flags = 0;

                                        // Each launcher direction uses the 2x2 block two rows
                                        // (512) further on in the tileset.
                                        td.index += (ushort)(512 * (objType - ObjectType.THROW_UP));

                                    }
                                    else
                                    {
                                        // restore original tile data
                                        td.bmpID = 255;
                                        td.index = 0;
                                        td.flags = 0;

                                    }
                                    // Up left 
                                    g.map.layerList[tli.nLayer].setTile(tli.posX, tli.posY - 1, td);
                                    // Up right
                                    if (drop) td.index++;
                                    g.map.layerList[tli.nLayer].setTile(tli.posX + 1, tli.posY - 1, td);

                                    // Down left
                                    if (drop) td.index += (256 - 1);
                                    g.map.layerList[tli.nLayer].setTile(tli.posX, tli.posY, td);

                                    // Down right
                                    if (drop) td.index++;
                                    g.map.layerList[tli.nLayer].setTile(tli.posX + 1, tli.posY, td);

                                    return;
                                }
                            }
                        }
                        break;

                    case ObjectType.BOMB:
                        {
                            // Any grab or drop resets a bomb to Stay, which liveObject turns back
                            // into idle Fall when the animation ends.
                            setSeq(Anim.Stay);
                            break;
                        }
                }

            }

            /// <summary>
            /// Refuses a drop while riding a lift or when a teleport lies under the feet.
            /// </summary>
            bool podemDeixarObjecte()
            {
                if (onPlatform) return false;

                List<GameObject> goList;
                
                int x1, y1, x2, y2;
                GameObject go;

                x1 = x - width /2;
                y1 = y;
                x2 = x + width/2;
                y2 = y + 16;


                goList = gt.getObjectListAt(x1, y1, x2, y2);
                for(int i=0;i<goList.Count(); i++)
                {
                    go = goList[i];
                    if(go.objType ==  ObjectType.TELEPORT)
                    {
                        return false;

                    }
                }

                return true;
            }

            int processTeleportMode()
            {
                    // Steps toward the target and snaps onto it once the remaining distance, in x
                    // plus y, is under one step. For example, a 6000-unit horizontal trip moves
                    // 100 units per frame, and the last partial step lands exactly.
                    x += teleportSpeedX;
                    y += teleportSpeedY;

                    int dist = Math.Abs(x - teleportTargetX) + Math.Abs(y - teleportTargetY);
                    if (dist < Math.Abs(teleportSpeedX) + Math.Abs(teleportSpeedY))
                    {
                        x = teleportTargetX;
                        y = teleportTargetY;
                        teleportMode = false;
                    }

                    return 1;
             }

        /// <summary>
        /// Rebuilt from scratch each frame by a LIFT1 with the objects it carries.
        /// </summary>
        List<GameObject> onPlatformList = new List<GameObject>();
    }

}
