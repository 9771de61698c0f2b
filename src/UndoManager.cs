/*
 * Keeps static undo and redo stacks of snapshots, each holding every node position followed by the
 * play-area vectors, and restores them on Ctrl+Z and Ctrl+Y through NodeManager and
 * PlayAreaManager. Other code calls AddUndoState after a change; the first snapshot is taken 0.2
 * seconds after Start.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UndoManager : MonoBehaviour
{
    static Stack<List<Vector3>> undoStates;
    static Stack<List<Vector3>> redoStates;

    IEnumerator Start()
    {
        undoStates = new Stack<List<Vector3>>();
        redoStates = new Stack<List<Vector3>>();

        yield return new WaitForSeconds(0.2f);
        AddUndoState();
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKeyDown(KeyCode.Z))
                Undo();

            if (Input.GetKeyDown(KeyCode.Y))
                Redo();
        }
    }

    static void Undo()
    {
        // The bottom snapshot is the baseline and is never popped here, so undo stops at it.
        if (undoStates.Count <= 1)
            return;

        // The current state moves to the redo stack, and the snapshot beneath it is reapplied.
        redoStates.Push(undoStates.Pop());

        List<Vector3> state = undoStates.Peek();
        // The last four vectors are treated as the play-area corners and the rest as node
        // positions.
        NodeManager.CreateNodes(state.GetRange(0, state.Count - 4).ToArray(), false, false);
        PlayAreaManager.SetCorners(state.GetRange(state.Count - 4, 4).ToArray(), false);
    }

    static void Redo()
    {
        if (redoStates.Count <= 0)
            return;

        List<Vector3> state = redoStates.Pop();
        NodeManager.CreateNodes(state.GetRange(0, state.Count - 4).ToArray(), false, false);
        PlayAreaManager.SetCorners(state.GetRange(state.Count - 4, 4).ToArray(), false);
        undoStates.Push(state);
    }

    public static void AddUndoState()
    {
        List<Vector3> currentStateVectors = new List<Vector3>();

        foreach (Node node in NodeManager.Instance.nodes)
        {
            currentStateVectors.Add(node.Position);
        }

        currentStateVectors.AddRange(PlayAreaManager.GetPlayAreaVectors(false));

        // A snapshot is pushed only when it differs from the top one in length or in any vector,
        // so repeated calls with no change add nothing.
        if (undoStates.Count == 0 || undoStates.Peek().Count != currentStateVectors.Count)
        {
            undoStates.Push(currentStateVectors);
        }
        else
        {
            List<Vector3> latestState = undoStates.Peek();

            for (int i = 0; i < currentStateVectors.Count; ++i)
            {
                if (currentStateVectors[i] != latestState[i])
                {
                    undoStates.Push(currentStateVectors);
                    break;
                }
            }
        }

        // Redo history is dropped on every call, even when nothing was pushed.
        redoStates.Clear();
    }

    public static void ClearUndo()
    {
        undoStates.Clear();
        redoStates.Clear();
        AddUndoState();
    }
}
