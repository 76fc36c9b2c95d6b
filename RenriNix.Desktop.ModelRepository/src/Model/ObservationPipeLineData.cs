/*
 * Flat data row that combines an observation's code, description and pictures with its section,
 * page and several double positions; its properties are plain, with no logic or validation.
 */
namespace RenriNix.Desktop.ModelRepository.Model
{
    public class ObservationPipeLineData
    {
        public int SectionNo { get; set; }
        public int Id { get; set; }
        public double Position { get; set; }
        public string Code { get; set; }
        public string Desc { get; set; }
        public double Height { get; set; }
        public double PipeLinePosition { get; set; }
        public double TextPosition { get; set; }
        public int Page { get; set; }
        public string Picture1 { get; set; }
        public string Picture2 { get; set; }
    }
}
