/*
 * Plain data record linking a presentation coroutine to its owner, frame, parent and child
 * coroutines.
 */
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
  public struct CoroutineData
  {
    public static readonly CoroutineData Empty = new CoroutineData();
    public PresentationCoroutine Coroutine;
    public object Owner;
    public int Frame;
    public ListOfStruct<CoroutineData> ChildrenCoroutines;
    public PresentationCoroutine ParentCoroutine;
  }
}
