/// <summary>
/// The section an RVA falls in: the code section, the data section, or another one.
/// </summary>
enum SectionKind
{
    None,
    Code,
    Data
}
