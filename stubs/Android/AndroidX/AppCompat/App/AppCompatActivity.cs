// Stands in for AndroidX.AppCompat.App.AppCompatActivity (AndroidX AppCompat binding): the
// activity base class that MAUI's MauiAppCompatActivity derives from.
namespace AndroidX.AppCompat.App;

public class AppCompatActivity : Android.App.Activity
{
}
