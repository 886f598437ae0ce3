/*
 * Handler signature for events that carry an ObjSelectedArgs.
 */
namespace RalraLor
{
    public delegate void ObjSelectedEventHandler(object sender, ObjSelectedArgs e);
}
