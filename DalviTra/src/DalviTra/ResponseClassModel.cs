/*
 * Payload answering a current-class request; the id is 0 when no class is selected.
 */
namespace DalviTra
{
    public class ResponseClassModel
    {
        public int current_class_id { get; set; }
    }
}
