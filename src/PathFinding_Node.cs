using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A waypoint of the path finding graph. A node is linked to the other nodes of its room that it
/// sees in a straight line; links into other rooms are made through doors
/// (Door_Controller.ConnectPathfinding) and survive a new calculation of the room's links.
/// </summary>
public class PathFinding_Node : MonoBehaviour {
    public PathFinding_Node[] connections = new PathFinding_Node[0];

    /// <summary>
    /// Links this node to every other node of its room with no collider between them, keeping its
    /// live links to nodes of other rooms. A node outside any room keeps only those.
    /// </summary>
    public void CalculateConnections() {
        Room_Controller room = GetComponentInParent<Room_Controller>();
        List<PathFinding_Node> nodes = new List<PathFinding_Node>();
        foreach (PathFinding_Node node in connections) {
            if (node && node.GetComponentInParent<Room_Controller>() != room && !nodes.Contains(node)) {
                nodes.Add(node);
            }
        }
        if (room) {
            foreach (PathFinding_Node node in room.GetComponentsInChildren<PathFinding_Node>()) {
                if (node != this && !nodes.Contains(node) && !Physics.Linecast(transform.position, node.transform.position)) {
                    nodes.Add(node);
                }
            }
        }
        connections = nodes.ToArray();
    }

    /// <summary>
    /// Calculates the links again and makes each one two-way, so a node that has just become
    /// reachable (a door's node once the door is open) is known from both ends.
    /// </summary>
    public void UpdateConnections() {
        CalculateConnections();
        foreach (PathFinding_Node node in connections) {
            if (Array.IndexOf(node.connections, this) < 0) {
                List<PathFinding_Node> nodes = new List<PathFinding_Node>(node.connections);
                nodes.Add(this);
                node.connections = nodes.ToArray();
            }
        }
    }
}
