// Stand-in for DevExpress (see DevExpress.csproj); the types are added file by file.
namespace DevExpress;
