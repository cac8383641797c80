// Stand-in for the COM interop assembly Interop.IWshRuntimeLibrary.dll, which can't be had here.
// The program calls nothing in it: Program.Main only checks that the file sits beside WIND.exe.
namespace IWshRuntimeLibrary
{
}
