# The build worker's test script: reports its progress to the worker's own /api/Progress, then exits 0.
param([string]$WorkerServiceUrl, [string]$UpdateProgressUrl)

foreach ($value in 10, 50, 100) {
    $null = Invoke-RestMethod -Method Post -Uri "$WorkerServiceUrl$UpdateProgressUrl" -ContentType "application/json" -Body (@{ value = "$value" } | ConvertTo-Json)
    Start-Sleep -Seconds 1
}
exit 0
