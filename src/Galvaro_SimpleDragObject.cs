/*
 * Lets a UI element be dragged and then puts it back where it started. The UIDragObject on the
 * same object names the target. A drag start records the target's parent and local position, and
 * lifts the depth of the target and every widget below it. Any end puts back the parent, position
 * and depth, whether it comes from a drag end, a disable or an enable. Listeners subscribe through
 * the three EventDelegate lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class Galvaro_SimpleDragObject : MonoBehaviour
{
  Transform dragObj; //Перетаскиваемый объект

  Transform lastParent;
  Vector3 lastPos;
  bool isinDrag;

  public int depthChange = 1000;

  public List<EventDelegate> onDragUpdate = new List<EventDelegate>();
  public List<EventDelegate> onDragStart = new List<EventDelegate>();
  public List<EventDelegate> onDragEnd = new List<EventDelegate>();

  private void Awake()
  {
    dragObj = GetComponent<UIDragObject>().target;
    // Zero momentum keeps the target from carrying on moving after the pointer lets go.
    GetComponent<UIDragObject>().momentumAmount = 0;
    lastParent = dragObj.parent;
    lastPos = dragObj.localPosition;
  }

  private void Update()
  {
    if (isinDrag)
    {
      if (!enabled) ForceReturn();
      else EventDelegate.Execute( onDragUpdate);
    }
  }

  void OnDragStart()
  {
    if (enabled) DragStart();
  }

  void OnDragEnd()
  {
    if (enabled) ForceReturn();
  }

  void DragStart()
  {
    // The isinDrag guard keeps start and return paired, so depth is raised and lowered once each:
    // with depthChange 1000 a widget at depth 5 sits at 1005 while dragged and goes back to 5.
    if (!isinDrag)
    {
      isinDrag = true;
      lastParent = dragObj.parent;
      lastPos = dragObj.localPosition;

      ChangeDepth(dragObj, depthChange);

      EventDelegate.Execute(onDragStart);
    }

  }

  void ForceReturn()
  {
    if (isinDrag)
    {
      isinDrag = false;
      EventDelegate.Execute(onDragEnd);

      GetComponent<UIDragObject>().enabled = false;
      dragObj.parent = lastParent;
      dragObj.localPosition = lastPos;
      ChangeDepth(dragObj, -depthChange);
      GetComponent<UIDragObject>().enabled = true;
    }

  }

  /// <summary>
  /// Walks the whole subtree recursively; a child without a UIWidget is skipped, but its own
  /// children are still visited.
  /// </summary>
  void ChangeDepth(Transform tr, int amount)
  {
    var mw = tr.GetComponent<UIWidget>();
    if(mw!=null)
      mw.depth += amount;
    foreach (Transform t in tr)
    {
      ChangeDepth(t, amount);
    }
  }

  private void OnDisable()
  {
    ForceReturn();
  }
  private void OnEnable()
  {
    ForceReturn();
  }
}
