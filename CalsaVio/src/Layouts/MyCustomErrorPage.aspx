<%@ Page Language="C#" %>
<html>
<head><title>Error</title></head>
<body>
  <h1>Sorry, something went wrong</h1>
  <p>An unexpected error has occurred. Please try again or contact your administrator.</p>
</body>
</html>
