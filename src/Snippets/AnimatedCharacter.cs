/*
 * Steps a character through the frames of an Animation2D sequence. setAnimation(string) loads
 * sprite data and resets to sequence 0. avancaSeq adds elapsed time and moves between frames.
 * getMacroSprite and getMacroSpriteIndex read the sprite of the current frame. lastFrameFlag and
 * endSeqThisFrame are reset on each avancaSeq call, so they only describe the latest step.
 */
using System;
using System.Linq;

namespace Snippets
{
    class AnimatedCharacter
    {
        
        public Animation2D animation;
         public int nSeq;
        public int offseq;              /* frame actual dins animacio */
        public int accTime;
        /// <summary>
        /// Holds the current frame's flags only on the call where that frame begins, and 0 on every
        /// other call.
        /// </summary>
        public int lastFrameFlag;
        private bool endSeqThisFrame;
        
         public AnimatedCharacter(){}

    
     public int getAnimationFlags()
     {
         return lastFrameFlag;
     }

      public void setAnimation( Animation2D anim)
      {
      animation=anim;
      }
      
      public bool setAnimation(string filename)
      {
          animation = new Animation2D();
          bool loaded = animation.loadSpriteData(filename);
          setSeq(0);
          return loaded;
      }
      public void setSeq(int _nSeq)
      {
           nSeq = _nSeq;
           offseq =  0;
           accTime = 0;
      }

      public bool endSeq()
      {
          return endSeqThisFrame;
      }

      /// <summary>
      /// Example: with timeToNext 100 and steps of 60, the first call leaves accTime at 60, which
      /// is not over 100. The second call reaches 120 and moves to the next frame. The extra 20 is
      /// dropped because accTime is reset to 0. The method returns false only when animation is
      /// null or when the sequence wraps past its last frame.
      /// </summary>
      public bool avancaSeq(int microseconds)
      {
          if (animation == null) return false;

          Sequence sq = animation.seqList[nSeq];
          lastFrameFlag = 0;
          endSeqThisFrame = false;

          // Both values are zero only right after setSeq or a wrap, so the first frame's flags are
          // reported before any time has been added.
          if (offseq == 0 && accTime == 0)
          {
               lastFrameFlag = sq.frame[offseq].flags; //principi del nou frame
          }
         
          accTime += microseconds;

          if (accTime > sq.frame[offseq].timeToNext)
          {
              accTime = 0;
              offseq++;

              if (offseq >= sq.frame.Count())
              {
                  offseq = 0;
                  endSeqThisFrame = true;
                 
                  return false;
              }
              lastFrameFlag = sq.frame[offseq].flags; //principi del nou frame
          }
          return true;
      }

      /// <summary>
      /// Reads animation without a null check, so setAnimation must have been called first.
      /// </summary>
      public MacroSprite getMacroSprite()
      {
          Sequence sq = animation.seqList[nSeq];
          int nSprite=sq.frame[offseq].nSprite;
          return animation.spriteList[nSprite];
      }

      public int getMacroSpriteIndex()
      {
          Sequence sq = animation.seqList[nSeq];
          return sq.frame[offseq].nSprite;
      }

      
    }
}
