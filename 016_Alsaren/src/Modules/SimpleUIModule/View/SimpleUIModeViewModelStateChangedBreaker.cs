/*
 * Scoped counter guard: construction raises the owner's StateChangedBreakerLevel by one and
 * Dispose lowers it again, so nested guards stack.
 */
using System;

namespace Alsaren.Modules.SimpleUIModule.View
{
   /// <summary>
   /// 用于自动关闭 StateChangedBreaker 
   /// </summary>
   internal class SimpleUIModeViewModelStateChangedBreaker : IDisposable
   {
      private readonly IStateChangedBreaker _owner;
      public SimpleUIModeViewModelStateChangedBreaker(IStateChangedBreaker owner)
      {
         _owner = owner;
         _owner.StateChangedBreakerLevel++;
      }
      public void Dispose()
      {
         _owner.StateChangedBreakerLevel--;
      }
   }
}
