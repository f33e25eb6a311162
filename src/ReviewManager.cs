/// <summary>
/// RequestReview has an empty body, so calling it changes nothing.
/// </summary>
public class ReviewManager {
  private bool _canReviewInApp;

  public ReviewManager() {
  }

  public void RequestReview() {
  }
}
