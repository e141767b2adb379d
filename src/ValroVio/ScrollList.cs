/*
 * Scrolls a row or column of children by moving this transform. Swipes from the required
 * SwipeDetector drive it, as do momentum with snapping in Update and the scripted AutoScroll. Each
 * path changes offset and then calls UpdateSelection, which clamps the offset, moves the transform
 * and derives the nearest child index. When that index changes it raises OnSelection, plays a
 * sound and swaps materials. While autoScrolling, swipe handlers and momentum are ignored.
 */
namespace ValroVio {
  using UnityEngine;
  using System;
  using System.Collections;
  using System.Collections.Generic;

  using DarkTonic.MasterAudio;

  [RequireComponent(typeof(SwipeDetector))]
  public class ScrollList : MonoBehaviour {

    public float spacing = 50f;
    public float scrollSpeed = 2f;
    public bool isVertical = false;

    public AudioClip scrollClip;

    public Material selectedMaterial;
    public Material unselectedMaterial;

    /// <summary>
    /// Starts at -1, meaning no item is selected yet.
    /// </summary>
    private int selectionIndex = -1;

    public System.Action<int, int> OnSelection;

    public Transform cachedTransform;
    private Vector3 startOffset;
    /// <summary>
    /// Scroll amount along Direction, kept between -spacing*activeChildrenCount and 0 by
    /// UpdateSelection.
    /// </summary>
    private float offset;
    private int activeChildrenCount;
    private float momentum = 0f;
    private SwipeDetector swipeDetector = null;
    private bool autoScrolling = false;

    public int CurrentSelection {
      get {
        return selectionIndex;
      }
    }

    public int NumberOfEntries {
      get {
        return activeChildrenCount;
      }
    }


    void Awake() {
      swipeDetector = this.GetComponent<SwipeDetector>();
      swipeDetector.OnSwipeStarted += OnSwipeStart;
      swipeDetector.OnSwipeCompleted += OnSwipeEnd;
      swipeDetector.OnSwipeProgress += OnSwipeMove;

      cachedTransform = transform;
      startOffset = cachedTransform.localPosition;

      PositionItems();
    }

    void Update () {
      if(autoScrolling) {
        momentum = 0;
        return;
      }

      // A swipe in progress owns the offset, so momentum is dropped instead of fighting it.
      if (swipeDetector.CouldBeSwipe) {
        momentum = 0;
        return;
      }
      
      // Momentum shrinks each frame; at 60 fps it keeps about 99.2% (1 - 0.5/60).
      momentum *= (1f - .5f * Time.deltaTime);
      if (selectionIndex >= 0 && selectionIndex < activeChildrenCount) {
        float idealOffset = - selectionIndex * spacing;
        // Spring toward the selected item: with spacing 50, selection 2 and offset -80,
        // idealOffset is -100 and momentum gains 0.05*dt*(-20).
        if (Mathf.Abs(idealOffset - offset) > 5f) {
          momentum += .05f * Time.deltaTime * (idealOffset - offset);
        }
      }

      offset += momentum;
      UpdateSelection();
    }

    private Vector3 Direction {
      get {
        return isVertical ? Vector3.down : Vector3.right;
      }
    }

    private void OnSwipeStart() {
      if (autoScrolling) {
        return;
      }

      momentum = 0f;
    }

    private void OnSwipeMove(Vector3 frameDelta) {
      if (autoScrolling) {
        return;
      }
      
      // y is negated because the vertical Direction is Vector3.down.
      offset += scrollSpeed * (isVertical ? -frameDelta.y : frameDelta.x);
      UpdateSelection();
    }

    private void OnSwipeEnd(Vector3 delta, float duration) {
      if (autoScrolling) {
        return;
      }

      if (duration > 0f) {
        // Release speed is the delta divided by the duration plus 2 s; e.g. a delta of 300 over 1
        // s gives 100.
        momentum = (isVertical ? -delta.y : delta.x) / (duration + 2f);
      }
    }

    [ContextMenu("PositionItems")]
    public void PositionItems() {
      // Inactive children are not counted but still take their index slot, since each position
      // uses i.
      activeChildrenCount = 0;
      for (int i = 0; i < this.transform.childCount; i++) {
        Transform child = this.transform.GetChild(i);
        if (child.gameObject.activeSelf) {
          child.transform.localPosition = Direction * (i * spacing);
          activeChildrenCount++;
        }
      }
    }

    public void ScrollTo(int i) {
      // Jumps at once; UpdateSelection clamps out-of-range indices.
      offset = -(i * spacing);
      UpdateSelection();
    }

    public void SmoothScrollTo(int mid, int end, float seconds) {
      StopAllCoroutines();
      StartCoroutine(AutoScroll(mid, end, seconds));
    }

    /// <summary>
    /// Eases offset toward targetIndex in the first half of seconds and toward returnIndex in the
    /// second half, each with SmoothStep. All three offsets are clamped to the scroll range.
    /// </summary>
    IEnumerator AutoScroll(int targetIndex, int returnIndex, float seconds) {
      this.autoScrolling = true;

      float maxOffset = -(spacing * this.activeChildrenCount);
      float startOffset = Mathf.Clamp(this.offset, maxOffset, 0);
      float targetOffset = Mathf.Clamp(-targetIndex * spacing, maxOffset, 0);
      float returnOffset = Mathf.Clamp(-returnIndex * spacing, maxOffset, 0);
      float timeElapsed = 0f;

      while (timeElapsed < seconds) {
        timeElapsed += Time.deltaTime;

        if (timeElapsed < 0.5f * seconds) {
          this.offset = Mathf.SmoothStep(startOffset, targetOffset, 2f * timeElapsed / seconds);
        } else {
          // e.g. with seconds 2 and timeElapsed 1.5, t = 2*(1.5 - 1)/2 = 0.5, halfway to
          // returnOffset.
          this.offset = Mathf.SmoothStep(targetOffset, returnOffset, 2f * (timeElapsed - .5f * seconds) / seconds);
        }

        UpdateSelection();

        yield return null;
      }

      // Lands exactly on returnOffset before swipes and momentum resume.
      this.offset = returnOffset;
      UpdateSelection();
      this.autoScrolling = false;
    }

    private void UpdateSelection() {
      // dampen if we're off the end
      if (offset < -spacing * activeChildrenCount || offset > 0) {
        // Past either end, momentum is reversed and cut to one eighth before the clamp, giving a
        // small bounce.
        momentum *= -.125f;
      }
      offset = Mathf.Clamp(offset, -spacing * activeChildrenCount, 0);

      // update item offset
      cachedTransform.localPosition = startOffset + Direction * offset;

      // update selection
      int nextSelectionIndex = Mathf.RoundToInt(-offset / spacing);
      if (nextSelectionIndex != selectionIndex && nextSelectionIndex >=0 && nextSelectionIndex < activeChildrenCount) {
        if (OnSelection != null) {
          // Listeners get the old index first, which is -1 on the first selection.
          OnSelection(selectionIndex, nextSelectionIndex);
        }

        // No sound plays for the initial selection from -1.
        if (scrollClip != null && selectionIndex >= 0) {
          DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(scrollClip.name);
        }

        selectionIndex = nextSelectionIndex;
        RefreshMaterials();
      }
    }

    void RefreshMaterials() {
      for (int i = 0; i < this.transform.childCount; i++) {
        Transform child = this.transform.GetChild(i);
        if (child.gameObject.activeSelf) {
          Renderer[] renderers = child.GetComponentsInChildren<Renderer>();
          for (int j = 0; j < renderers.Length; j++) {
            // Indexed by child position i, matching the layout in PositionItems.
            renderers[j].material = (i == selectionIndex) ? selectedMaterial : unselectedMaterial;
          }
        }
      }
    }
  }
}
