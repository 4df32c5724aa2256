/*
 * Callback for a clicked reference; it gets the id that AddHRef returned and the data stored with
 * it.
 */
namespace DotNetLib
{
    public delegate void OnReferenceClick(int ref_id, object user_data);
}
