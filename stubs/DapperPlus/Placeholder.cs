// Stand-in placeholder; see the csproj.
