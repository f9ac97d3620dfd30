// Imported by PlayerObject.cs; the library's extension classes live in CALDEZO itself.
namespace CALDEZO.Extensions {
}
