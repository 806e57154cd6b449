# Installs or upgrades Eclipse Pro, server and agent, with Chocolatey to the version given.
# Reports through the information stream; the Toolbox waits for the last line exactly as written.
param([string]$specificVersion, [string]$installSpecificBranch)

$extra = @()
if ($installSpecificBranch) {
    Write-Information "Installing from branch $installSpecificBranch"
    $extra += '--pre'
}

foreach ($package in 'draderex-eclipse-server', 'draderex-eclipse-agent') {
    Write-Information "Installing $package $specificVersion"
    choco upgrade $package --version $specificVersion -y @extra | ForEach-Object { Write-Information $_ }
    if ($LASTEXITCODE -ne 0) {
        Write-Error "Chocolatey could not install $package $specificVersion (exit code $LASTEXITCODE)."
        return
    }
}

Write-Information 'Installation script complete.'
