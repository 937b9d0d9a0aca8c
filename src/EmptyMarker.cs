public class EmptyMarker
{
}
