/*
 * Subclasses HOONOFF without adding members.
 */
using UnityEngine;

public class JessRoomHOONOFF : HOONOFF {

}
